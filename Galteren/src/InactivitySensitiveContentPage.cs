/*
 * Base page that, while the lock is enabled, reports user activity to Lock whenever any view gains
 * focus, a list item is selected or a toolbar item is clicked. Handlers are attached when the page
 * appears and removed when it disappears, so a hidden page never reports activity.
 */
using System;
using Galteren.DependencyFacades;
using Galteren.Utility;
using Xamarin.Forms;

namespace Galteren
{
    public abstract class InactivitySensitiveContentPage : ContentPage
    {
        public InactivitySensitiveContentPage()
        {
        }

        protected override void OnAppearing()
        {
            if (Lock.IsEnabled)
                SetActivityListeners();
            
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            if (Lock.IsEnabled)
                UnsetActivityListeners();

            base.OnDisappearing();
        }

        private void SetActivityListeners()
        {
            // Appearing counts as activity in itself, before any interaction.
            OnTouch(this, null);
            SetViewsToTriggerOnTouch();
            SetToolBarToTriggerOnTouch();
        }

        private void UnsetActivityListeners()
        {
            UnsetViewsToTriggerOnTouch();
            UnsetToolBarToTriggerOnTouch();
        }
        
        private void SetViewsToTriggerOnTouch()
        {
            foreach (var view in ViewHelpers.GetAllViews(this))
            {
                // Views are found once, on appearing, so views added later get no handler.
                view.Focused += OnTouch;

                // ListView selection is tracked separately through ItemSelected.
                if (view is ListView list)
                    list.ItemSelected += OnTouch;
            }
        }
        
        private void UnsetViewsToTriggerOnTouch()
        {
            foreach (var view in ViewHelpers.GetAllViews(this))
            {
                // Removing a handler that was never added does nothing, so views added after
                // appearing are harmless here.
                view.Focused -= OnTouch;

                if (view is ListView list)
                    list.ItemSelected -= OnTouch;
            }
        }

        private void SetToolBarToTriggerOnTouch()
        {
            foreach (var toolbarItem in ToolbarItems)
                toolbarItem.Clicked += OnTouch;
        }
        
        private void UnsetToolBarToTriggerOnTouch()
        {
            foreach (var toolbarItem in ToolbarItems)
                toolbarItem.Clicked -= OnTouch;
        }

        /// <summary>
        /// Sender and arguments are ignored, since every hooked event just calls Lock.Touch.
        /// </summary>
        private static void OnTouch(object sender, EventArgs ev)
        { Lock.Touch(); }

        protected static void FixOrientation(Orientation target)
        {
            if (!Orientatinator.GetOrientation().Equals(target))
                Orientatinator.ChangeOrientation(target);
        }
    }
}
