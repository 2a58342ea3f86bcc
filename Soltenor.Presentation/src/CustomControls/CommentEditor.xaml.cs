/*
 * Code-behind for a control that exposes one string dependency property, Comment, for XAML
 * bindings; the constructor only loads its markup.
 */
using System.Windows;
using DevExpress.Xpf.LayoutControl;

namespace Soltenor.Presentation.CustomControls
{
    public partial class CommentEditor
    {
        #region Dependency properties
        /// <summary>
        /// Registered without metadata, so the value defaults to null and binds one-way unless a
        /// binding sets its mode.
        /// </summary>
        public static readonly DependencyProperty CommentProperty = DependencyProperty.Register ( "Comment", typeof ( string ), typeof ( CommentEditor ) );

        public string Comment
        {
            get => (string)GetValue ( CommentProperty );
            set => SetValue ( CommentProperty, value );
        }
        #endregion Dependency properties

        public CommentEditor()
        {
            InitializeComponent();
        }
    }
}
