/*
 * Shows the game statistics database in a WPF window. A combo box picks one of five data grids,
 * and each grid is filled from one shared SpielerRepository. Because all lists come from the same
 * tracking context, edits in the player grid change tracked entities in place. Adding a player
 * raises SpielerListeGeaendert, which rebinds the player grid, while deleting rebinds it directly.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Admintool
{
    public partial class MainWindow : Window
    {
        private SpielerRepository _spielerRepository;

        public MainWindow()
        {
            InitializeComponent();
            Loaded += MainWindow_Loaded;
            _spielerRepository = new SpielerRepository();
            // AddSpieler raises this event after both success and failure, so the player grid is
            // rebound either way.
            _spielerRepository.SpielerListeGeaendert += SpielerListeGeaendert;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Lade alle Spieler in die DataGrid
            spielerDataGrid.DataContext = _spielerRepository.GetAlleSpieler();
        }

        private void SaveChangesButton_Click(object sender, RoutedEventArgs e)
        {
            // Speichere die Änderungen in der Datenbank
            _spielerRepository.SaveChanges();
        }

        private void AddSpielerButton_Click(object sender, RoutedEventArgs e)
        {
            // Nickname has a unique index, so a second click before the first placeholder is
            // renamed fails to save; AddSpieler then detaches the rejected player and shows a
            // message.
            var neuerSpieler = new Spieler
            {
                Nickname = "NeuerSpieler",
                Vorname = "Vorname", // Setze einen Wert für Vorname oder lasse es leer
                Name = "Nachname", // Setze einen Wert für Name oder lasse es leer
                Fk_Spielgruppe = 1, // Setze den Wert entsprechend
            };
            _spielerRepository.AddSpieler(neuerSpieler);
        }

        private void SpielerListeGeaendert(object sender, EventArgs e)
        {
            // Aktualisiere die DataGrid-Ansicht
            spielerDataGrid.ItemsSource = _spielerRepository.GetAlleSpieler();
        }

        private void DeleteSpielerButton_Click(object sender, RoutedEventArgs e)
        {
            if (spielerDataGrid.SelectedItem != null)
            {
                // Lösche den ausgewählten Spieler
                var ausgewaehlterSpieler = spielerDataGrid.SelectedItem as Spieler;
                // The as cast gives null for any selected row that is not a Spieler; nothing is
                // deleted then, but the grid is still rebound.
                if (ausgewaehlterSpieler != null)
                {
                    // DeleteSpieler saves the whole context, so other pending grid edits are
                    // written together with the deletion.
                    _spielerRepository.DeleteSpieler(ausgewaehlterSpieler.Id);
                }
                // Aktualisiere die DataGrid-Ansicht
                spielerDataGrid.ItemsSource = _spielerRepository.GetAlleSpieler();
            }
            else
            {
                MessageBox.Show("Bitte wählen Sie einen Spieler aus, den Sie löschen möchten.");
            }
        }

        private void LoadSelectedGrid()
        {
            var selectedItem = tableComboBox.SelectedItem as ComboBoxItem;
            if (selectedItem != null)
            {
                // Each grid is visible only when the selected text matches its name exactly;
                // choosing Spieltyp shows spieltypDataGrid and collapses the other four, and
                // unknown text collapses all five.
                spielerDataGrid.Visibility = (selectedItem.Content as string == "Spieler") ? Visibility.Visible : Visibility.Collapsed;
                sessiontableDataGrid.Visibility = (selectedItem.Content as string == "Sessiontable") ? Visibility.Visible : Visibility.Collapsed;
                spieltypDataGrid.Visibility = (selectedItem.Content as string == "Spieltyp") ? Visibility.Visible : Visibility.Collapsed;
                headerResultViewDataGrid.Visibility = (selectedItem.Content as string == "HeaderResultView") ? Visibility.Visible : Visibility.Collapsed;
                soloResultViewDataGrid.Visibility = (selectedItem.Content as string == "SoloResultView") ? Visibility.Visible : Visibility.Collapsed;

                // The repository is assigned only after InitializeComponent returns, so a
                // selection event raised while the XAML loads finds it null, and then only the
                // visibility is set.
                if (_spielerRepository != null)
                {
                    switch (selectedItem.Content as string)
                    {
                        case "Spieler":
                            spielerDataGrid.ItemsSource = _spielerRepository.GetAlleSpieler();
                            break;
                        case "Sessiontable":
                            sessiontableDataGrid.ItemsSource = _spielerRepository.GetAlleSessions();
                            break;
                        case "Spieltyp":
                            spieltypDataGrid.ItemsSource = _spielerRepository.GetAlleSpieltyp();
                            break;
                        case "HeaderResultView":
                            headerResultViewDataGrid.ItemsSource = _spielerRepository.GetAlleHeaderResultView();
                            break;
                        case "SoloResultView":
                            soloResultViewDataGrid.ItemsSource = _spielerRepository.GetAlleSoloResultView();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Re-querying the shared tracking context returns the already tracked instances unchanged,
        /// so unsaved edits stay visible instead of being replaced by stored values.
        /// </summary>
        private void ReloadButton_Click(object sender, RoutedEventArgs e)
        {
            LoadSelectedGrid();
        }

        private void TableComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Lade die ausgewählte Tabelle neu, wenn eine neue Auswahl getroffen wird
            LoadSelectedGrid();
        }
    }
}
