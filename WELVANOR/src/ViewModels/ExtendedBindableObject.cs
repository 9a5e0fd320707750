/*
 * Raises PropertyChanged from a lambda that names the property, such as RaisePropertyChanged(() =>
 * Name), so renaming the property also updates the raised name.
 */
using System;
using Xamarin.Forms;
using System.Reflection;
using System.Linq.Expressions;

namespace WELVANOR.ViewModels
{
	public abstract class ExtendedBindableObject : BindableObject
	{
		public void RaisePropertyChanged<T>(Expression<Func<T>> property)
		{
			var name = GetMemberInfo(property).Name;
			this.OnPropertyChanged(name);
		}

		MemberInfo GetMemberInfo(Expression expression)
		{
			MemberExpression operand;
			LambdaExpression lambdaExpression = (LambdaExpression)expression;
			// A Convert node wraps the member when its type must be converted to T, and it is
			// stripped so that the member itself can be read.
			if (lambdaExpression.Body is UnaryExpression)
			{
				UnaryExpression unaryExpression = (UnaryExpression)lambdaExpression.Body;
				operand = (MemberExpression)unaryExpression.Operand;
			}
			else
				operand = (MemberExpression)lambdaExpression.Body;
			return operand.Member;
		}
	}
}
