using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Infra.Common.DTO;
using Infra.Common.DTO.Enums;
using Infra.Common.Events;
using Infra.Common.ViewModels;
using Infra.Common.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Events;
using Prism.Navigation;
using Xamarin.Forms;

namespace Infra.Common.Adapter
{
    /// <summary>
    /// Sends the app's server calls and turns every answer into a ResponseDetail; it never throws.
    /// Each request carries "Authorization: Bearer token" when a token is given, plus the
    /// "UserName" and "Request-Guid" headers when those are given. A 401 on a call with a token
    /// opens the "Login" page (IsRenewSession = true), waits for the renewed token in
    /// RenewTokenTask and sends the call once more with it.
    /// </summary>
    public static class DBApiAdapterBase
    {
        private const string UserNameHeader = "UserName";
        private const string RequestGuidHeader = "Request-Guid";
        private const string LoginPage = "Login";

        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        private static readonly object RenewLock = new object();

        /// <summary>
        /// Set by the app at start; failures with no usable answer are published on it as
        /// ErrorMessageEvent.
        /// </summary>
        public static IEventAggregator eventAggregator;

        /// <summary>
        /// Pending session renewal: the login page sets the new access token as the result, then
        /// sets this back to null.
        /// </summary>
        public static TaskCompletionSource<string> RenewTokenTask { get; set; }

        /// <summary>
        /// For servers that answer with the bare object: a 2xx body is Data, anything else is a
        /// failure whose Message is the body's error_description or Message, else the HTTP reason.
        /// </summary>
        public static async Task<ResponseDetail<T>> MakeRequest<T>(ResfulApiMethod method, string baseUrl, string path,
            object input, string accessToken, string request_guid)
        {
            var reply = await SendAsync(method, baseUrl, path, input, null, accessToken, request_guid);
            var result = new ResponseDetail<T>();
            if (reply.IsSuccess)
            {
                ReadData(reply, result);
            }
            else
            {
                SetFailure(reply, result);
            }
            return result;
        }

        /// <summary>
        /// For servers that wrap every answer as {StatusCode, Message, Data}: a 2xx body is that
        /// envelope, so a business failure arrives as a 2xx with a non-zero StatusCode.
        /// </summary>
        public static async Task<ResponseDetail<T>> MakeRequest1<T>(ResfulApiMethod method, string baseUrl, string path,
            object input, string userName = null, string accessToken = "", string request_guid = null)
        {
            var reply = await SendAsync(method, baseUrl, path, input, userName, accessToken, request_guid);
            if (!reply.IsSuccess)
            {
                var failure = new ResponseDetail<T>();
                SetFailure(reply, failure);
                return failure;
            }
            try
            {
                if (!HasStatusCode(reply.Body))
                {
                    return new ResponseDetail<T> { StatusCode = StatusCodeEnum.Error, Message = "The answer has no StatusCode" };
                }
                return JsonConvert.DeserializeObject<ResponseDetail<T>>(reply.Body);
            }
            catch (Exception ex)
            {
                return new ResponseDetail<T> { StatusCode = StatusCodeEnum.Error, Message = ex.Message };
            }
        }

        /// <summary>
        /// For servers that answer with the bare object and send a typed error body on failure: a
        /// 2xx body is Data; otherwise the body is read into ErrorData as TError.
        /// </summary>
        public static async Task<ResponseDetail<T, TError>> MakeRequest1<T, TError>(ResfulApiMethod method, string baseUrl,
            string path, object input, string userName = null, string accessToken = "", string request_guid = null)
        {
            var reply = await SendAsync(method, baseUrl, path, input, userName, accessToken, request_guid);
            var result = new ResponseDetail<T, TError>();
            if (reply.IsSuccess)
            {
                ReadData(reply, result);
                return result;
            }
            SetFailure(reply, result);
            if (!string.IsNullOrWhiteSpace(reply.Body))
            {
                try
                {
                    result.ErrorData = JsonConvert.DeserializeObject<TError>(reply.Body);
                }
                catch (Exception)
                {
                    // Not the expected error shape; Message already holds what could be read.
                }
            }
            return result;
        }

        #region Sending

        /// <summary>
        /// What came back from one call: the HTTP status and body, or the exception when no answer
        /// came (StatusCode is then null).
        /// </summary>
        private class Reply
        {
            public HttpStatusCode? StatusCode;
            public string ReasonPhrase;
            public string Body;
            public Exception Error;

            public bool IsSuccess => StatusCode.HasValue && (int) StatusCode.Value >= 200 && (int) StatusCode.Value < 300;
        }

        private static async Task<Reply> SendAsync(ResfulApiMethod method, string baseUrl, string path, object input,
            string userName, string accessToken, string request_guid)
        {
            var reply = await SendOnceAsync(method, baseUrl, path, input, userName, accessToken, request_guid);
            if (reply.StatusCode == HttpStatusCode.Unauthorized && !string.IsNullOrEmpty(accessToken))
            {
                var renewedToken = await RenewSessionAsync();
                if (!string.IsNullOrEmpty(renewedToken))
                {
                    reply = await SendOnceAsync(method, baseUrl, path, input, userName, renewedToken, request_guid);
                }
            }
            if (reply.StatusCode == null || (int) reply.StatusCode.Value >= 500)
            {
                PublishError(reply);
            }
            return reply;
        }

        private static async Task<Reply> SendOnceAsync(ResfulApiMethod method, string baseUrl, string path, object input,
            string userName, string accessToken, string request_guid)
        {
            var reply = new Reply();
            try
            {
                using (var request = BuildRequest(method, baseUrl, path, input, userName, accessToken, request_guid))
                using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    reply.StatusCode = response.StatusCode;
                    reply.ReasonPhrase = response.ReasonPhrase;
                    reply.Body = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                reply.Error = ex;
            }
            return reply;
        }

        private static HttpRequestMessage BuildRequest(ResfulApiMethod method, string baseUrl, string path, object input,
            string userName, string accessToken, string request_guid)
        {
            var url = CombineUrl(baseUrl, path);
            HttpRequestMessage request;
            switch (method)
            {
                case ResfulApiMethod.Get:
                    var query = string.Join("&", ToFormFields(input)
                        .Select(x => Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(x.Value)));
                    if (query.Length > 0)
                    {
                        url += (url.Contains("?") ? "&" : "?") + query;
                    }
                    request = new HttpRequestMessage(HttpMethod.Get, url);
                    break;
                case ResfulApiMethod.FORM:
                case ResfulApiMethod.FORM_URLENCODED:
                    request = new HttpRequestMessage(HttpMethod.Post, url)
                    {
                        Content = new FormUrlEncodedContent(ToFormFields(input))
                    };
                    break;
                default:
                    request = new HttpRequestMessage(HttpMethod.Post, url)
                    {
                        Content = new StringContent(JsonConvert.SerializeObject(input), Encoding.UTF8, "application/json")
                    };
                    break;
            }

            if (!string.IsNullOrEmpty(accessToken))
            {
                var authorization = accessToken.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                    ? accessToken
                    : "Bearer " + accessToken;
                request.Headers.TryAddWithoutValidation("Authorization", authorization);
            }
            if (!string.IsNullOrEmpty(userName))
            {
                request.Headers.TryAddWithoutValidation(UserNameHeader, userName);
            }
            if (!string.IsNullOrEmpty(request_guid))
            {
                request.Headers.TryAddWithoutValidation(RequestGuidHeader, request_guid);
            }
            return request;
        }

        /// <summary>
        /// "http://host/" + "api/x" gives "http://host/api/x", with exactly one slash between.
        /// </summary>
        private static string CombineUrl(string baseUrl, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return baseUrl ?? "";
            }
            return (baseUrl ?? "").TrimEnd('/') + "/" + path.TrimStart('/');
        }

        /// <summary>
        /// The input's public properties as name/value pairs, under the names its JSON would use.
        /// Null values are left out, a list repeats its name once per item, and a nested object
        /// gives "Parent.Child" names. Dates use the ISO 8601 form.
        /// </summary>
        private static List<KeyValuePair<string, string>> ToFormFields(object input)
        {
            var fields = new List<KeyValuePair<string, string>>();
            if (input != null)
            {
                AddFields(JToken.FromObject(input), null, fields);
            }
            return fields;
        }

        private static void AddFields(JToken token, string name, List<KeyValuePair<string, string>> fields)
        {
            switch (token)
            {
                case JObject obj:
                    foreach (var property in obj.Properties())
                    {
                        AddFields(property.Value, name == null ? property.Name : name + "." + property.Name, fields);
                    }
                    break;
                case JArray array:
                    foreach (var item in array)
                    {
                        AddFields(item, name, fields);
                    }
                    break;
                case JValue value:
                    var text = FormatValue(value);
                    if (text != null && name != null)
                    {
                        fields.Add(new KeyValuePair<string, string>(name, text));
                    }
                    break;
            }
        }

        private static string FormatValue(JValue value)
        {
            switch (value.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Boolean:
                    return (bool) value.Value ? "true" : "false";
                case JTokenType.Date:
                    if (value.Value is DateTimeOffset offset)
                    {
                        return offset.ToString("o", CultureInfo.InvariantCulture);
                    }
                    return ((DateTime) value.Value).ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFFK", CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            }
        }

        #endregion

        #region Reading

        private static void ReadData<T>(Reply reply, ResponseDetail<T> result)
        {
            try
            {
                result.Data = string.IsNullOrWhiteSpace(reply.Body)
                    ? default(T)
                    : JsonConvert.DeserializeObject<T>(reply.Body);
                result.StatusCode = StatusCodeEnum.Success;
            }
            catch (Exception ex)
            {
                result.StatusCode = StatusCodeEnum.Error;
                result.Message = ex.Message;
            }
        }

        /// <summary>
        /// Whether body is a JSON object with a StatusCode field, i.e. the {StatusCode, Message,
        /// Data} envelope.
        /// </summary>
        private static bool HasStatusCode(string body)
        {
            if (string.IsNullOrWhiteSpace(body))
            {
                return false;
            }
            using (var reader = new JsonTextReader(new StringReader(body)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader) is JObject envelope
                       && envelope.GetValue("StatusCode", StringComparison.OrdinalIgnoreCase) != null;
            }
        }

        private static void SetFailure<T>(Reply reply, ResponseDetail<T> result)
        {
            result.StatusCode = StatusCodeEnum.Error;
            result.Message = reply.Error != null ? reply.Error.Message : ErrorMessageOf(reply);
        }

        /// <summary>
        /// The body's "error_description" or "Message" field, else the HTTP reason phrase.
        /// </summary>
        private static string ErrorMessageOf(Reply reply)
        {
            if (!string.IsNullOrWhiteSpace(reply.Body))
            {
                try
                {
                    if (JToken.Parse(reply.Body) is JObject body)
                    {
                        foreach (var field in new[] { "error_description", "Message" })
                        {
                            var text = body.GetValue(field, StringComparison.OrdinalIgnoreCase);
                            if (text != null && text.Type == JTokenType.String && !string.IsNullOrEmpty((string) text))
                            {
                                return (string) text;
                            }
                        }
                    }
                }
                catch (JsonException)
                {
                    // Not JSON; fall back to the reason phrase.
                }
            }
            return reply.ReasonPhrase ?? ((int) reply.StatusCode.GetValueOrDefault()).ToString(CultureInfo.InvariantCulture);
        }

        private static void PublishError(Reply reply)
        {
            var aggregator = eventAggregator;
            if (aggregator == null)
            {
                return;
            }
            aggregator.GetEvent<ErrorMessageEvent>().Publish(new AppEventData
            {
                Action = reply.StatusCode.HasValue ? (int) reply.StatusCode.Value : 0,
                Message = reply.Error != null ? reply.Error.Message : ErrorMessageOf(reply)
            });
        }

        #endregion

        #region Session renewal

        /// <summary>
        /// Opens the login page for the user to sign in again, unless a renewal is already under
        /// way, and waits for the new token. Gives null when no page could be opened or the login
        /// page was closed without signing in.
        /// </summary>
        private static async Task<string> RenewSessionAsync()
        {
            TaskCompletionSource<string> renewal;
            bool startLogin = false;
            lock (RenewLock)
            {
                renewal = RenewTokenTask;
                if (renewal == null)
                {
                    renewal = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                    RenewTokenTask = renewal;
                    startLogin = true;
                }
            }

            if (startLogin)
            {
                await OnMainThreadAsync(() => OpenLoginPageAsync(renewal));
            }
            return await renewal.Task;
        }

        private static async Task OpenLoginPageAsync(TaskCompletionSource<string> renewal)
        {
            var navigationService = FindNavigationService(out var topPage);
            if (navigationService == null)
            {
                CancelRenewal(renewal);
                return;
            }
            await navigationService.NavigateAsync(LoginPage, new NavigationParameters { { "IsRenewSession", true } });

            // If the user closes the login page without signing in, the waiting calls fail.
            var loginPage = CurrentPage();
            if (loginPage == null || ReferenceEquals(loginPage, topPage)
                || !(loginPage.BindingContext is BaseViewModel loginViewModel))
            {
                CancelRenewal(renewal);
                return;
            }
            loginViewModel.Destroyed += (s, e) => CancelRenewal(renewal);
        }

        private static void CancelRenewal(TaskCompletionSource<string> renewal)
        {
            lock (RenewLock)
            {
                if (ReferenceEquals(RenewTokenTask, renewal))
                {
                    RenewTokenTask = null;
                }
            }
            renewal.TrySetResult(null);
        }

        /// <summary>
        /// The navigation service of the page on screen: its view model's, or the page's own.
        /// </summary>
        private static INavigationService FindNavigationService(out Page page)
        {
            page = CurrentPage();
            return (page?.BindingContext as BaseViewModel)?.NavigationService
                   ?? (page as ChildContentPage)?.NavigationService;
        }

        /// <summary>
        /// The page the user sees: the top modal page, else the main page, then down through the
        /// current tab or navigation stack top.
        /// </summary>
        private static Page CurrentPage()
        {
            var main = Application.Current?.MainPage;
            var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            while (page is IPageContainer<Page> container && container.CurrentPage != null
                   && !ReferenceEquals(container.CurrentPage, page))
            {
                page = container.CurrentPage;
            }
            return page;
        }

        private static Task OnMainThreadAsync(Func<Task> action)
        {
            bool hasPlatform;
            try
            {
                hasPlatform = Device.PlatformServices != null;
            }
            catch (InvalidOperationException)
            {
                hasPlatform = false;
            }
            return hasPlatform ? Device.InvokeOnMainThreadAsync(action) : action();
        }

        #endregion
    }
}
