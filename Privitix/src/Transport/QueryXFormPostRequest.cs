using Newtonsoft.Json;

namespace Garsatra.Transport
{
    /// <summary>
    /// A URL-encoded form POST (SimplePostRequest) whose reply is the service's standard JSON
    /// answer. Values other than strings are sent as JSON.
    /// </summary>
    class QueryXFormPostRequest
    {
        public ServerStandardAnswer SendQuery(string url, params object[] keyValues)
        {
            var parameters = new object[keyValues.Length];
            for (int i = 0; i < keyValues.Length; i++)
            {
                object value = keyValues[i];
                parameters[i] = (i % 2 == 0 || value is string) ? value : JsonConvert.SerializeObject(value);
            }
            var answer = new ServerStandardAnswer();
            answer.Init(new SimplePostRequest().SendQuery(url, parameters));
            return answer;
        }
    }
}
