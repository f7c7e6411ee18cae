/*
 * Pairs methods that attach and detach event handlers, so an implementer can undo its
 * subscriptions.
 */
namespace Galteren.DependencyFacades
{
    internal interface IEventSubscription
    {
        void SubscribeToEvents();
        void UnsubscribeFromEvents();
    }
}
