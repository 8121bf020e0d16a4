// Stand-in for the maker's message handler library (torneTec.Common.MessageHandler), which cannot be
// had here: only the members that MessageConverterSvc calls, and a caller's constructor.
using System;

namespace torneTec.Common.MessageHandler
{
    /// <summary>
    /// A message of a module: its numbers, its name and the text it carries.
    /// </summary>
    public class BaseMessage
    {
        public BaseMessage(int mainModuleNumber, int subModuleNumber, string moduleName, string text)
        {
            MainModuleNumber = mainModuleNumber;
            SubModuleNumber = subModuleNumber;
            ModuleName = moduleName;
            Text = text;
        }

        public int MainModuleNumber { get; private set; }
        public int SubModuleNumber { get; private set; }
        public string ModuleName { get; private set; }
        public string Text { get; private set; }
    }
}

namespace torneTec.Common.MessageHandler.MessageWrapper
{
    /// <summary>
    /// Submits messages on behalf of one module.
    /// </summary>
    public class MessageWrapper : IDisposable
    {
        private readonly string module;

        public MessageWrapper(int mainModuleNumber, int subModuleNumber, string moduleName)
        {
            module = $"{moduleName} ({mainModuleNumber}.{subModuleNumber})";
        }

        /// <summary>
        /// Writes the message text to the message output (standard error) and returns an exception
        /// of the given type that carries it. A message without text is refused.
        /// </summary>
        public Exception SubmitException(BaseMessage message, Type exceptionType, Exception innerException)
        {
            if (string.IsNullOrEmpty(message.Text))
            {
                throw new ArgumentException("The message has no text.", nameof(message));
            }
            string text = $"{module}: {message.Text}";
            Console.Error.WriteLine(text);
            return (Exception)Activator.CreateInstance(exceptionType, text, innerException);
        }

        public void Dispose()
        {
        }
    }
}
