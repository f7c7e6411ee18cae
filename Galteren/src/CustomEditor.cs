/*
 * An Editor subclass with only an empty constructor, adding no behaviour.
 */
using Xamarin.Forms;

namespace Galteren {
    public class CustomEditor : Editor {
        public CustomEditor() {
        }
    }
}
