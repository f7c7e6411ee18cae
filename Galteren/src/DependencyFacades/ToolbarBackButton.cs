/*
 * Replaces a page's built-in navigation back button with a toolbar item whose tap is forwarded to
 * the page's own back-button handling, and sets page titles.
 */
using System;
using Application = Xamarin.Forms.Application;
using Binding = Xamarin.Forms.Binding;
using ContentPage = Xamarin.Forms.ContentPage;
using Label = Xamarin.Forms.Label;
using ListView = Xamarin.Forms.ListView;
using MenuItem = Xamarin.Forms.MenuItem;
using NavigationPage = Xamarin.Forms.NavigationPage;
using Page = Xamarin.Forms.Page;
using StackLayout = Xamarin.Forms.StackLayout;
using ToolbarItem = Xamarin.Forms.ToolbarItem;


namespace Galteren.DependencyFacades
{
	internal static class ToolbarBackButton
	{
		public static void SetText(ContentPage viewPage, String newTitle)
		{
			viewPage.Title = newTitle;
		}
		public static void OverrideOnBack(Page page, string backText = null, bool showTitle = false)
		{
			var back = new ToolbarItem();

			// With no text given, the item's text is bound to a BackText property through its
			// binding context rather than fixed.
			if (backText == null)
				back.SetBinding(MenuItem.TextProperty, new Binding("BackText"));
			else
				back.Text = backText;

			// The tap goes through SendBackButtonPressed, so the page's back-button override
			// decides what happens, just as with a hardware back press.
			back.Command = new Galteren.Utility.ExclusiveCommand(() =>
			{
				page.SendBackButtonPressed();
			});
			
			// The bar stays visible while the built-in back button is hidden, so this toolbar item
			// takes its place.
			NavigationPage.SetHasNavigationBar(page, true);
			NavigationPage.SetHasBackButton(page, false);

			// Clears the title unless the caller asked to keep it.
			if (!showTitle)
				page.Title = "";

			if (GalterenApplication.Device.IsAndroid())
				back.Priority = 0;

			page.ToolbarItems.Add(back);
		}
	}
}
