// Stand-in for the BestHTTP plug-in: a working replacement on HttpClient, with only the members
// the scripts call. The callback runs on the main thread in a later frame, never inside Send; a
// request that cannot connect gives a null response.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private readonly OnRequestFinishedDelegate _callback;
        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, byte[]>> _binaries = new List<KeyValuePair<string, byte[]>>();

        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; private set; }
        public HTTPResponse Response { get; private set; }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            _callback = callback;
        }

        public void AddHeader(string name, string value)
        {
            _headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        /// <summary>
        /// Once binary data is added the form is sent as multipart, the field name standing for
        /// the file name.
        /// </summary>
        public void AddBinaryData(string fieldName, byte[] content)
        {
            _binaries.Add(new KeyValuePair<string, byte[]>(fieldName, content));
        }

        public HTTPRequest Send()
        {
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                try
                {
                    response = Uri.IsFile ? ReadFile() : await SendHttp();
                }
                catch (Exception e)
                {
                    Debug.LogWarning("HTTPRequest " + Uri + " failed: " + e.Message);
                }
                EngineHost.Post(() =>
                {
                    Response = response;
                    if (_callback != null)
                    {
                        _callback(this, response);
                    }
                });
            });
            return this;
        }

        private HTTPResponse ReadFile()
        {
            return new HTTPResponse(200, File.ReadAllBytes(Uri.LocalPath));
        }

        private async Task<HTTPResponse> SendHttp()
        {
            var message = new HttpRequestMessage(MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Uri);
            string contentType = null;
            foreach (var header in _headers)
            {
                if (string.Equals(header.Key, "content-type", StringComparison.OrdinalIgnoreCase))
                {
                    contentType = header.Value;
                }
                else
                {
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            if (_binaries.Count > 0)
            {
                var multipart = new MultipartFormDataContent();
                foreach (var field in _fields)
                {
                    multipart.Add(new StringContent(field.Value ?? ""), field.Key);
                }
                foreach (var binary in _binaries)
                {
                    multipart.Add(new ByteArrayContent(binary.Value), binary.Key, binary.Key);
                }
                message.Content = multipart;
            }
            else if (_fields.Count > 0 || MethodType == HTTPMethods.Post)
            {
                message.Content = new FormUrlEncodedContent(_fields);
                if (contentType != null)
                {
                    message.Content.Headers.Remove("Content-Type");
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
            }
            using (var reply = await _client.SendAsync(message))
            {
                return new HTTPResponse((int)reply.StatusCode, await reply.Content.ReadAsByteArrayAsync());
            }
        }
    }

    public class HTTPResponse
    {
        public int StatusCode { get; private set; }
        public byte[] Data { get; private set; }

        public string DataAsText
        {
            get { return System.Text.Encoding.UTF8.GetString(Data); }
        }

        public HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            Data = data;
        }

        public override string ToString()
        {
            return "HTTPResponse " + StatusCode;
        }
    }
}
