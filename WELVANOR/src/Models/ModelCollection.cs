/*
 * Loads a JSON array from a backend endpoint and turns each object in it into a T kept in
 * Collection. RequestAsync drives the whole flow: it clears Collection, sends the request, parses
 * the body through OnParsingData, converts each object with InterpretDataModel, calls
 * OnDataModelInterpreted for each item and OnDataCollectionInterpreted once at the end. Subclasses
 * change the parsing, the conversion or the endpoint by overriding these virtual members.
 */
using WELVANOR.Helpers;
using WELVANOR.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WELVANOR.Models
{
    public class ModelCollection<T>
       : BaseModel
    {
        LogHelper log = LogHelper.CreateTagInstance(nameof(ModelCollection<T>), LogTagType.RESTApi);

        public virtual T InterpretDataModel(JObject obj)
        {
            return obj.ToObject<T>();
        }
        public virtual BackendDataUri BackendDataUri { get; set; }

        public List<T> Collection { get; set; } = new List<T>();

        public ModelCollection (BackendDataUri backendDataUri)
        {
            BackendDataUri = backendDataUri;
        }


        protected virtual void OnDataModelInterpreted(T obj) { }

        protected virtual void OnDataCollectionInterpreted(List<T> Collection) { }

        public virtual JArray OnParsingData(string jsonData)
        {
            return JArray.Parse(jsonData);
        }

        /// <summary>
        /// Interpretation errors are logged and tracked but not rethrown. Items converted before
        /// the failure stay in Collection, the completion hook and the load-completed event still
        /// run, and the HTTP result is returned unchanged, so callers should check Collection as
        /// well as the result.
        /// </summary>
        public virtual async Task<DataResponseResult> RequestAsync(HttpMethodType httpMethod = HttpMethodType.Get, object dataContent = null)
        {
            Collection.Clear();

            JObject jobj = null;
            var result = await HttpRequestAsync(BackendDataUri, httpMethod, dataContent);

            try
            {
                log.Info(nameof(ModelCollection<T>), "Trying to interpret json of " + BackendDataUri.LogDataType);

                // Children<JObject>() skips array elements that are not objects. jobj keeps the
                // last item reached so the error report can show it; it stays null if parsing
                // itself failed.
                foreach (JObject item in OnParsingData(result.JsonDataString).Children<JObject>())
                {
                    jobj = item;
                    var obj = InterpretDataModel(item);
                    OnDataModelInterpreted(obj);
                    Collection.Add(obj);
                }

                log.Info(nameof(ModelCollection<T>), "json of " + BackendDataUri.LogDataType + " interpreted successfully");
            }
            catch (Exception ex)
            {
                RA.TrackError(ex, new Dictionary<string, string> {
                    { "Issue", "Json of " + BackendDataUri.LogDataType + " could not be interpreted" },
                    { BackendDataUri.LogDataType, jobj?.ToString() }
                });

                log.Fatal(
                    nameof(ModelCollection<T>),
                    $"json of {BackendDataUri.LogDataType} could not be interpreted \n {BackendDataUri.LogDataType} object: {jobj?.ToString()} \n" +
                    $" Error Message:{ex.Message} \n Exception Details: {ex.ToString()}"
                );

            }

            OnDataCollectionInterpreted(Collection);

            RaiseDataLoadCompleted(this, new DataTypeEventArgs(BackendDataUri));

            return result;
        }
    }
}
