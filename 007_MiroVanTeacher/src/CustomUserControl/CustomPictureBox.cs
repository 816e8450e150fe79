/*
 * Derives from the WinForms PictureBox without adding or overriding any members.
 */
using System.Windows.Forms;

namespace MiroVan.Teacher.CustomUserControl
{
    public class CustomPictureBox : PictureBox
    {

    }
}
