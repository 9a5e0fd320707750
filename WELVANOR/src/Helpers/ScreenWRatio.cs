/*
 * Turns per-platform fractions of the screen width into a size. GetProportionedSize picks the
 * fraction for the running platform and multiplies it by RA.ScreenWidth. Value caches that result,
 * and HalfValue and the integer forms are derived from it.
 */
using Xamarin.Forms;

namespace WELVANOR.Helpers
{
    public class ScreenWRatio
    {
        /// <summary>
        /// Zero means "not yet computed", so a size that computes to 0 is recomputed on every read.
        /// A cached size stays fixed if RA.ScreenWidth changes later, unless Value is set back to
        /// 0.
        /// </summary>
        private double val;
        public ScreenWRatio()
        {
        }
        public ScreenWRatio(double ios, double android, double uwp)
        {
            iOS = ios;
            Android = android;
            UWP = uwp;
        }

        public double iOS { get; set; }

        public double Android { get; set; }

        public double UWP { get; set; }

        public double Value
        {
            get
            {
                if (val == 0)
                {
                    val = GetProportionedSize();
                }
                return val;
            }
            set
            {
                val = value;
            }
        }

        public double HalfValue
        {
            get
            {
                return Value / 2;
            }
        }

        public int IntValue
        {
            get
            {
                // The cast truncates, e.g. 40.9 gives 40.
                return (int)Value;
            }
        }

        public int IntHalfValue
        {
            get
            {
                return (int)(Value / 2);
            }
        }

        /// <summary>
        /// Android 0.1 at width 400 gives 40; at width 1000 it gives 100, which the wide-screen
        /// factor scales to 70. UWP 0.1 at width 1000 gives 1000 × 0.05 = 50, then 35. Platforms
        /// other than the three give 0.
        /// </summary>
        public double GetProportionedSize()
        {
            double retVal = 0;
            if (Device.RuntimePlatform == Device.iOS)
            {
                retVal = MultiplyByScreenWidth(iOS);
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                retVal = MultiplyByScreenWidth(Android);
            }
            else if (Device.RuntimePlatform == Device.UWP)
            {
                retVal = MultiplyByScreenWidth(UWP / 2d);
            }
            if (RA.ScreenWidth > 800)
            {
                retVal = retVal * .7;
            }
            return retVal;
        }

        /// <summary>
        /// Computes afresh, ignoring any cached or assigned Value.
        /// </summary>
        public override string ToString()
        {
            return GetProportionedSize().ToString();
        }

        public static double MultiplyByScreenWidth(double percentage)
        {
            return RA.ScreenWidth * percentage;
        }

        public static double MultiplyByScreenHeight(double percentage)
        {
            return RA.ScreenHeight * percentage;
        }
    }
}
