using System;

namespace Valmebex.Ux.Base.Dialog
{
    /// <summary>
    /// Turns an error into the text the console shows for it.
    /// </summary>
    public static class ErrorCapView
    {
        /// <summary>
        /// The message of the exception and of each inner exception, one a line; with no
        /// exception, the given message.
        /// </summary>
        public static string TranslateError(object source, Exception ex, string message)
        {
            if (ex == null)
            {
                return message;
            }
            string text = ex.Message;
            for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
            {
                text += Environment.NewLine + inner.Message;
            }
            return text;
        }
    }
}
