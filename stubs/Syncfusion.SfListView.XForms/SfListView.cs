// Stand-in for Syncfusion.SfListView.XForms (SfListView): a StackLayout holding the header, one view per item and the footer, built from the templates.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode { None, Height, DynamicHeight }

    public enum SelectionMode { None, Single, SingleDeselect, Multiple }

    /// <summary>
    /// Carries nothing, unlike the library's tap arguments, which give the tapped item and its
    /// position; a handler that reads them learns nothing here.
    /// </summary>
    public class ItemTappedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Header and footer take the list's own BindingContext; each item view takes its item.
    /// The host reads HeaderView, ItemViews and FooterView and taps a row with TapItem.
    /// </summary>
    public class SfListView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null, propertyChanged: OnItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null, propertyChanged: Rebuild);
        public static readonly BindableProperty HeaderTemplateProperty =
            BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(SfListView), null, propertyChanged: Rebuild);
        public static readonly BindableProperty FooterTemplateProperty =
            BindableProperty.Create(nameof(FooterTemplate), typeof(DataTemplate), typeof(SfListView), null, propertyChanged: Rebuild);
        /// <summary>
        /// AutoFitMode and SelectionMode are stored but have no effect in this stub: rows keep
        /// their measured size and nothing is ever selected.
        /// </summary>
        public static readonly BindableProperty AutoFitModeProperty =
            BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);
        public static readonly BindableProperty SelectionModeProperty =
            BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }
        public DataTemplate FooterTemplate { get => (DataTemplate)GetValue(FooterTemplateProperty); set => SetValue(FooterTemplateProperty, value); }
        public AutoFitMode AutoFitMode { get => (AutoFitMode)GetValue(AutoFitModeProperty); set => SetValue(AutoFitModeProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public View HeaderView { get; private set; }
        public View FooterView { get; private set; }
        public IReadOnlyList<View> ItemViews => itemViews;

        readonly List<View> itemViews = new List<View>();

        public SfListView()
        {
            Spacing = 0;
        }

        /// <summary>The host's tap on row n (0-based, items only).</summary>
        public void TapItem(int index)
        {
            ItemTapped?.Invoke(this, new ItemTappedEventArgs());
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var list = (SfListView)bindable;
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= list.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += list.OnCollectionChanged;
            list.Build();
        }

        static void Rebuild(BindableObject bindable, object oldValue, object newValue) => ((SfListView)bindable).Build();

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        /// <summary>
        /// Every change throws away and recreates every view from the templates, with none of the
        /// library's view reuse; a collection change of any kind rebuilds the whole list.
        /// </summary>
        void Build()
        {
            Children.Clear();
            itemViews.Clear();
            HeaderView = HeaderTemplate?.CreateContent() as View;
            if (HeaderView != null)
                Children.Add(HeaderView);
            if (ItemsSource != null && ItemTemplate != null)
            {
                foreach (var item in ItemsSource)
                {
                    if (!(ItemTemplate.CreateContent() is View view))
                        continue;
                    view.BindingContext = item;
                    itemViews.Add(view);
                    Children.Add(view);
                }
            }
            FooterView = FooterTemplate?.CreateContent() as View;
            if (FooterView != null)
                Children.Add(FooterView);
        }
    }
}
