/*
 * Imports one shapefile into a chosen layer of the given Rhino document and shows live counts
 * while it runs. The import button checks that a layer and an existing file are picked, locks the
 * inputs, resets the counters, then runs the importer on a background task, passing the dialog
 * itself along. SetDetectedObjectsCount switches the progress bar from indeterminate to a
 * percentage. Each UpdateProgressSuccess or UpdateProgressError call bumps its counter and
 * recomputes that percentage. When the task ends, a message box reports success or failure and the
 * inputs are unlocked.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Chameleon.Import;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;
using ChameleonRhino.UI;

namespace Chameleon.UI.Modals
{
    public class ImportToLayerModal : Dialog<DialogResult>
    {
        /// <summary>
        /// One importer is created per dialog and reused for every import started from it.
        /// </summary>
        private GisImporter gisImporter;

        readonly RhinoDoc _doc;
        private readonly Button _importButton;
        private FilePicker _filePicker;
        private DropDown _dropDown;

        private readonly ProgressBar _progress;

        private readonly Label _successLabel;

        private readonly Label _errorLabel;

        private readonly Label _detectedLabel;

        private long _detectedObjects;

        private int _success;

        private int _error;

        public ImportToLayerModal(RhinoDoc doc)
        {
            _importButton = new Button { Text = "Import GIS" };
            _progress = new ProgressBar { Visible = false };
            _successLabel = new Label { Text = "0" };
            _errorLabel = new Label { Text = "0" };
            _detectedLabel = new Label { Text = "0" };
            _detectedObjects = 0;
            _success = 0;
            _error = 0;

            MinimumSize = new Size(300, 450);
            Resizable = true;
            Padding = new Padding(10);
            Title = "Import GIS data";

            gisImporter = new GisImporter();
            _doc = doc;
            InitializeLayout();
        }

        private void InitializeLayout()
        {
            _dropDown = UIHelpers.GetLayerDropDown();
            // The drop-down's items are the document's Layer objects, which is why the selected
            // value is cast to Layer on import.
            _dropDown.DataStore = _doc.Layers;

            _filePicker = new FilePicker()
            {
                Title = "Select a GIS file to import",
                Filters =
                {
                    "GIS File|*.shp"
                }
            };

            _importButton.Click += ImportButton_ClickAsync;

            Content = new StackLayout()
            {
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Spacing = 7,
                Items =
                {
                    new StackLayout()
                    {
                        Orientation = Orientation.Vertical,
                        HorizontalContentAlignment = HorizontalAlignment.Stretch,
                        Spacing = 7,
                        Padding = new Padding(0, 0, 0, 7),
                        Items =
                        {
                            new Label()
                            {
                                Text = "Destination layer "
                            },
                            new StackLayoutItem(_dropDown, expand: true)
                        }
                    },
                    new StackLayout()
                    {
                        Orientation = Orientation.Vertical,
                        HorizontalContentAlignment = HorizontalAlignment.Stretch,
                        Spacing = 7,
                        Padding = new Padding(0, 0, 0, 7),
                        Items =
                        {
                             new Label()
                            {
                                Text = "Select a GIS file to import"
                            },
                            new StackLayoutItem(_filePicker, true)
                        }
                    },
                    new StackLayoutItem(_progress, false),
                    new TableLayout
                    {
                        Spacing = new Size(15, 7), Padding = 5,
                        Rows =
                        {
                            new TableRow(new TableCell(new Label() { Text = "Objects detected" }), null, _detectedLabel),
                            new TableRow(new TableCell(new Label() { Text = "Successfully imported" }), null, _successLabel),
                            new TableRow(new TableCell(new Label() { Text = "Errors" }), null, _errorLabel),
                        }
                    },
                    null,
                    new StackLayoutItem(_importButton, false)
                }
            };
        }

        /// <summary>
        /// Declared async void to fit the Click event signature. The code after the await runs once
        /// the background import has finished.
        /// </summary>
        private async void ImportButton_ClickAsync(object sender, EventArgs e)
        {
            if (_dropDown.SelectedValue == null)
            {
                MessageBox.Show("Select a destination layer to proceed", MessageBoxType.Warning);
                return;
            }

            if (string.IsNullOrEmpty(_filePicker.FilePath))
            {
                MessageBox.Show("Select a GIS file to proceed", MessageBoxType.Warning);
                return;
            }

            // A non-empty path can still point to no file, so existence is checked before any
            // input is locked.
            if (!File.Exists(_filePicker.FilePath))
            {
                MessageBox.Show("Selected file path does not exist. \nPick an existing file to proceed.", MessageBoxType.Warning);
                return;
            }

            // Inputs stay disabled for the whole run, so no second import can start and the
            // selections can't change midway. The progress bar is not hidden again afterwards.
            _progress.Visible = true;
            _dropDown.Enabled = false;
            _importButton.Enabled = false;
            _filePicker.Enabled = false;

            // Indeterminate until the importer reports a count. Counters and labels are reset so a
            // second import in the same dialog starts from zero.
            _progress.Indeterminate = true;
            _success = 0;
            _error = 0;
            _detectedObjects = 0;

            _detectedLabel.Text = "0";
            _successLabel.Text = "0";
            _errorLabel.Text = "0";

            // The layer and path are read from the controls here, on the UI thread, so the
            // background task only uses these captured values.
            var layer = (Layer)_dropDown.SelectedValue;
            var path = _filePicker.FilePath;
            await Task.Run(() =>
            {
                try
                {
                    // Exceptions from Import are caught inside the task, so the await completes
                    // normally and the inputs below are re-enabled. Message boxes go through
                    // Application.Instance.Invoke because this lambda runs off the UI thread.
                    gisImporter.Import(new[] { path }, layer.Index, _doc, this);
                    Application.Instance.Invoke(() => MessageBox.Show(RhinoEtoApp.MainWindow, "GIS import successfully finished"));
                }
                catch (Exception)
                {
                    Application.Instance.Invoke(() => MessageBox.Show("GIS import failed", MessageBoxType.Error));
                }
            });

            _dropDown.Enabled = true;
            _importButton.Enabled = true;
            _filePicker.Enabled = true;
        }

        /// <summary>
        /// Also sets the progress bar to a determinate 0. Call it with a non-zero count before
        /// either update method, since both divide by this count.
        /// </summary>
        public void SetDetectedObjectsCount(long detected)
        {
            _detectedObjects = detected;
            _progress.Indeterminate = false;
            _progress.Value = 0;
            _detectedLabel.Text = detected.ToString();
        }

        public void UpdateProgressSuccess()
        {
            _success++;
            _successLabel.Text = _success.ToString();
            // Percentage of handled objects, truncated by integer division. For example, with 200
            // detected, 30 successes and 10 errors, 40 * 100 / 200 gives 20.
            _progress.Value = (int)((_success + _error) * 100 / _detectedObjects);
        }

        public void UpdateProgressError()
        {
            _error++;
            _errorLabel.Text = _error.ToString();
            _progress.Value = (int)((_success + _error) * 100 / _detectedObjects);
        }
    }
}
