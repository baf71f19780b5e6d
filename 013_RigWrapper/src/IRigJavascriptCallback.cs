/*
 * Declares two callbacks for named messages: one carries JSON text and the other an object array.
 */
namespace ObvaNo
{
    interface IRigJavascriptCallback
    {
        void OnJsonMessage(string name, string action, string json);

        void OnMessage(string name, object[] param);
    }
}
