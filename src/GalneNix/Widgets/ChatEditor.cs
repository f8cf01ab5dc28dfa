/*
 * Plain Editor subclass; its empty constructor adds no behaviour of its own.
 */
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public class ChatEditor : Editor
    {
        public ChatEditor()
        {
        }
    }
}
