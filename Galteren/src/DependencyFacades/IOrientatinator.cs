/*
 * Declares a two-value orientation enum and a service that reads, changes and normalizes
 * orientation.
 */
namespace Galteren.DependencyFacades
{
    public enum Orientation { Landscape, Portrait }

    // orientatinator interface
    public interface IOrientatinator
    {
        Orientation GetOrientation();
        void ChangeOrientation(Orientation target);
        void Normalize();
    }
}
