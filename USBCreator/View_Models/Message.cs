/*
 * Pairs a MessageType with text, which view models send through Messenger.Default to report
 * progress or failure.
 */
namespace USBCreator.View_Models
{
    public struct Message
    {
        public MessageType messageType { get; set; }

        public string message { get; set; }

        public Message(MessageType messageType, string message)
        {
            this.messageType = messageType;
            this.message = message;
        }
    }
}
