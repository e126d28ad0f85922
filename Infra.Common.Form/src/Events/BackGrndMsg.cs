namespace Infra.Common.Events
{
    /// <summary>
    /// Payload of the background-work events: Code "ERROR" marks a failure, Message is the text to
    /// show, Data carries the result object.
    /// </summary>
    public class BackGrndMsg
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public object Data { get; set; }

        public BackGrndMsg(string code, string message = null, object data = null)
        {
            Code = code;
            Message = message;
            Data = data;
        }
    }
}
