/*
 * Generic base for single-object REST models. RequestAsync sends the request to BackendDataUri
 * through the inherited HttpRequestAsync, parses the reply text into a JObject with OnParsingData,
 * converts it to T with InterpretDataModel and stores it in DataModel. Subclasses override those
 * two steps to change parsing, and OnDataModelInterpreted to react to the result. A parse or
 * conversion failure is logged and reported instead of thrown, so the caller still receives the
 * response object.
 */
using WELVANOR.Helpers;
using WELVANOR.Services;
 using Newtonsoft.Json;
 using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WELVANOR.Models
{
    public class Model<T> : BaseModel
    {
        private LogHelper log = LogHelper.CreateTagInstance("Model", LogTagType.RESTApi);

        public Model(BackendDataUri backendDataUri)
        {
            BackendDataUri = backendDataUri;
        }

        public T DataModel { get; set; }

        public virtual T InterpretDataModel(JObject obj)
        {
            // Newtonsoft's default serializer maps JSON properties onto T's members by name.
            return obj.ToObject<T>();
        }

        public virtual BackendDataUri BackendDataUri { get; set; }
        protected virtual void OnDataModelInterpreted(T obj) { }
         

        public virtual JObject OnParsingData(string jsonData)
        {
            // A reply that is not a JSON object, such as an array or invalid text, throws here and
            // lands in the catch below.
            return JObject.Parse(jsonData);
        }
         

        public async virtual Task<DataResponseResult> RequestAsync(HttpMethodType httpMethod, object dataContent = null, UserAuth userAuth = null)
        {
            var r = await HttpRequestAsync(BackendDataUri, httpMethod, dataContent,userAuth);
            try
            {
                log.Info($"Trying to interpret json of {BackendDataUri.LogDataType}");
                var jsonData = OnParsingData(r.JsonDataString);
                DataModel = InterpretDataModel(jsonData);
                log.Info($"json of {BackendDataUri.LogDataType} interpreted successfully");
            }
            catch (Exception e)
            {
                // The raw reply text is attached to the error report under a key named after the
                // data type.
                RA.TrackError(e, new Dictionary<string, string>() { { "Issue", $"Json of {BackendDataUri.LogDataType} could not be interpreted" } , { $"{BackendDataUri.LogDataType}",r.JsonDataString } });
                log.Fatal($"json of {BackendDataUri.LogDataType} could not be interpreted \n {BackendDataUri.LogDataType} object: {r.JsonDataString} \n Error Message:{e.Message} \n Exception Details: {e.ToString()}");
            }
            // Runs after both success and failure; after a failure DataModel still holds its
            // previous value, which is T's default on a first request.
            OnDataModelInterpreted(DataModel);
            RaiseDataLoadCompleted(this, new DataTypeEventArgs(BackendDataUri));
            return r;
        }
    }
}
