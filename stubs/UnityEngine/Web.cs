// Stand-in for the engine's WWW and WWWForm: a real HTTP POST of the form's fields, done in the
// background; a coroutine that yields it waits until it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        readonly Task<string> request;

        public WWW(string url, WWWForm form) { request = Post(url, form); }

        static async Task<string> Post(string url, WWWForm form)
        {
            using (HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields)))
            {
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            }
        }

        public bool isDone { get { return request.IsCompleted; } }
        public string text { get { return request.IsCompletedSuccessfully ? request.Result : ""; } }
        /// <summary>Null when the answer came; else what went wrong.</summary>
        public string error
        {
            get { return !request.IsCompleted || request.IsCompletedSuccessfully ? null : request.Exception.InnerException.Message; }
        }
        public void Dispose() { }
    }
}
