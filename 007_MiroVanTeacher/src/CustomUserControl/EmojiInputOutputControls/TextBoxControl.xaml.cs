/*
 * Rich-text input whose content callers read as plain text or clear.
 */
using System.Windows.Controls;
using System.Windows.Documents;

namespace MiroVan.Teacher.CustomUserControl.EmojiInputOutputControls
{
    /// <summary>
    /// 可插入表情字符的输入框
    /// </summary>
    public partial class TextBoxControl : UserControl
    {
        public TextBoxControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 输入的文字（不含结尾的段落换行）
        /// </summary>
        public string GetPlainText()
        {
            // TextRange text ends each paragraph with a line break, so all trailing CR/LF
            // characters are trimmed, blank trailing lines included.
            return new TextRange(txtTextbox.Document.ContentStart, txtTextbox.Document.ContentEnd).Text.TrimEnd('\r', '\n');
        }

        public void Clear()
        {
            txtTextbox.Document.Blocks.Clear();
        }
    }
}
