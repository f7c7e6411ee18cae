/*
 * A Button subclass that adds no members or behaviour of its own.
 */
using Xamarin.Forms;

namespace Galteren {
    public class MultiLineButton : Button {
    }
}
