/*
 * Filters two lists of database parameters through a search box whose text is kept in application
 * settings. When the data context becomes a database view model, a filter is attached to the
 * default view of its writable collection and of its read-only collection. Each edit of the search
 * text refreshes both views and stores the text. The settings are saved when the control unloads.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Valbetra.Dornezo.Configurator.ViewModels;

namespace Valbetra.Dornezo.Configurator.View.Controls
{
    /// <summary>
    /// Interaction logic for DatabaseTabControl.xaml
    /// </summary>
    public partial class DatabaseTabControl : UserControl
    {
        /// <summary>
        /// Stay null until a database view model arrives, so the text handler checks each one
        /// before refreshing it.
        /// </summary>
        private ICollectionView writableCollView;
        private ICollectionView readonlyCollView;

        public DatabaseTabControl()
        {
            InitializeComponent();

            DataContextChanged += DatabaseTabControlDataContextChanged;
            // The saved search is restored before TextChanged is hooked, so this assignment
            // neither refreshes the views nor writes the setting back.
            searchTextBox.Text = Properties.Settings.Default.LastDataBaseShearchRequest;
            searchTextBox.TextChanged += SearchTextChanged;
            Unloaded += DatabaseTabControlUnloaded;
        }

        private void DatabaseTabControlUnloaded(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Save();
        }

        private void SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            if (writableCollView != null)
            {
                writableCollView.Refresh();
            }

            if (readonlyCollView != null)
            {
                readonlyCollView.Refresh();
            }

            Properties.Settings.Default.LastDataBaseShearchRequest = searchTextBox.Text;
        }

        /// <summary>
        /// Устанавливает фильтр списка параметров базы данных
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DatabaseTabControlDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = DataContext as IDatabaseViewModel;
            if (vm != null)
            {
                // The default view is shared by every binding to the same collection, so the
                // filter also applies to other controls bound to it.
                writableCollView = CollectionViewSource.GetDefaultView(vm.WritableParameters);
                if (writableCollView != null)
                {
                    writableCollView.Filter = FilterParameters;
                }

                readonlyCollView = CollectionViewSource.GetDefaultView(vm.ReadOnlyParameters);
                if (readonlyCollView != null)
                {
                    readonlyCollView.Filter = FilterParameters;
                }
            }
        }

        /// <summary>
        /// Логика фильтрации списка параметров
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private bool FilterParameters(object item)
        {
            var param = item as IParameterViewModel;
            if (param == null)
            {
                // Items that are not parameter view models are always hidden.
                return false;
            }

            var filter = searchTextBox.Text;
            if (string.IsNullOrEmpty(filter))
            {
                // An empty search shows every parameter.
                return true;
            }

            // Terms are separated by '@'. For example, "pump@valve" shows names containing either
            // term. Empty terms are skipped, so a search of only "@" hides everything.
            var splitRequest = filter.Split(new[] { '@' });
            foreach (var request in splitRequest)
            {
                if (string.IsNullOrEmpty(request))
                {
                    continue;
                }

                if (param.Name == null)
                {
                    // A parameter without a name never matches a non-empty search.
                    continue;
                }

                // Both sides are uppercased, so matching ignores case. For example, "Flow" matches
                // "FLOW_RATE".
                var paramName = param.Name.ToUpperInvariant();
                var filterName = request.ToUpperInvariant();
                if (paramName.Contains(filterName))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
