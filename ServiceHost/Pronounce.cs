using System.ServiceModel;

namespace Pronounce
{
    /// <summary>
    /// The service that client programs subscribe to; each request starts the activation program.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IPronounceCallback))]
    public interface IPronounceSvc
    {
        [OperationContract]
        void SubscribeToEvents();

        [OperationContract]
        void UnsubscribeToEvents();

        /// <summary>
        /// Gives the error text, or an empty string when the request was started.
        /// </summary>
        [OperationContract]
        string ProcessRequest(string request);
    }

    /// <summary>
    /// What a subscribed client receives: each line that the activation program writes.
    /// </summary>
    public interface IPronounceCallback
    {
        [OperationContract(IsOneWay = true)]
        void OnEvent(string resource);
    }

    public enum Command
    {
        locallicense
    }

    public static class CommandTextMapper
    {
        /// <summary>
        /// The command's own name, as the activation program takes it.
        /// </summary>
        public static string GetText(Command command)
        {
            return command.ToString();
        }
    }
}
