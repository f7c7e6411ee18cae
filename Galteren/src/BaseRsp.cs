/*
 * An empty class with only a parameterless constructor and no state.
 */
namespace Galteren {
    public class BaseRsp {
        public BaseRsp() {
        }
    }
}
