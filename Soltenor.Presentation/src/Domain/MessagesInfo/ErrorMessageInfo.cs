/*
 * Holds the settings for one WPF MessageBox call (text, caption, buttons, icon, default result,
 * options and owner). ErrorMessageInfo only changes the icon of these defaults.
 */
using System.Windows;
using Soltenor.Resources.Presentation;

namespace Soltenor.Presentation.Domain.MessagesInfo
{
    public class ErrorMessageInfo : MessageInfo
    {
        public ErrorMessageInfo(string content) : base(content)
        {
            Button = MessageBoxButton.OK;
            // Hand is the error (stop-sign) image; the base class's default is Asterisk, the
            // information image.
            Icon = MessageBoxImage.Hand;
        }
    }

    public class MessageInfo
    {
        public string Content { get; set; }
        public MessageBoxButton Button { get; set; }
        public string Caption { get; set; }
        public MessageBoxResult DefaultResult { get; set; }
        public MessageBoxImage Icon { get; set; }
        public MessageBoxOptions Options { get; set; }
        public FrameworkElement Owner { get; set; }
        
        public MessageInfo(string content)
        {
            Content = content;
            // Every message gets the same resource-provided caption unless a caller overwrites it.
            Caption = UserMessages.Soltenor;
            Icon = MessageBoxImage.Asterisk;
            DefaultResult = MessageBoxResult.None;
            Button = MessageBoxButton.OK;
            Options = MessageBoxOptions.None;
            Owner = null;
        }
    }
}
