/*
 * Runs as a mostly hidden form that serves capture and review requests from another process.
 * IPCMonitor reads named Start and Exit events on a worker thread, and OnIPCEvent moves them onto
 * the UI thread. For a Start request, ShowCaptureOrReview rereads its parameters from the registry
 * and then either shows an existing image or opens the camera. A new photo is moved to a numbered
 * IMGnnnnn.jpg file. The outcome is written as the ImageCaptureResult registry value, either
 * empty, "Captured=" plus a path, or "Remove", and the named finished event is then set to hand
 * control back. An Exit request closes the form, which ends the run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.Resources;
using Brimeto.OBVANEX.StyleResources;
using Brimeto.OBVANEX.Utilities;
using MethodInvoker = Brimeto.MGISSDK.Utilities.MethodInvoker;


namespace Brimeto.OBVANEX
{
    public class ImageCaptureForm : Form
    {
        #region Private variables
        /// <summary>
        /// True unless the ReviewType registry value equals useReview, ignoring case. When true, a
        /// fresh capture is handed straight back to the caller instead of being reviewed in this
        /// form.
        /// </summary>
        private bool _useDeviceReview;
        /// <summary>
        /// Null when the OutputFolder value is missing or empty. CaptureImage then falls back to
        /// the camera application directory, which it also does when the folder does not exist.
        /// </summary>
        private string _outputImageDirectory;
        /// <summary>
        /// The image to review for a Start request. It also seeds the numbering in GenerateFileName
        /// and is set to each newly moved capture.
        /// </summary>
        private string _existingImageFileName;
        /// <summary>
        /// Path of the image captured during the current request. LoadParameters clears it to null
        /// for each request, and it feeds the "Captured=" results.
        /// </summary>
        private string _lastCapturedImageFileName;
        private IPCMonitor _ipcMonitor;
        /// <summary>
        /// Opened under the same name as the event in Program. Setting it is how the finishing
        /// paths hand control back to the caller.
        /// </summary>
        private NamedEvent _finishedEvent;
        /// <summary>
        /// Created on the first capture and reused for later requests.
        /// </summary>
        private Microsoft.WindowsMobile.Forms.CameraCaptureDialog _cameraCaptureDlg;
        #endregion
        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBox;
        private Resco.UIElements.Controls.UIElementPanelControl uiElementPanelControl1;
        private Resco.UIElements.UIButton cancelButton;
        private Resco.UIElements.UIButton removeButton;
        private Resco.UIElements.UIButton saveButton;
        private Resco.UIElements.UIButton replaceButton;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a 240x294 layout: a picture box filling the form and a 36-pixel bottom strip with
        /// four 54x28 buttons, at left offsets 4, 63 and 122 and at 5 from the right. The bracketed
        /// texts are overwritten with TerraFlexStrings values in ShowCaptureOrReview.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.uiElementPanelControl1 = new Resco.UIElements.Controls.UIElementPanelControl();
            this.cancelButton = new Resco.UIElements.UIButton();
            this.removeButton = new Resco.UIElements.UIButton();
            this.saveButton = new Resco.UIElements.UIButton();
            this.replaceButton = new Resco.UIElements.UIButton();
            this.uiElementPanelControl1.SuspendElementLayout();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox.Location = new System.Drawing.Point(0, 0);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(240, 294);
            this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            // 
            // uiElementPanelControl1
            // 
            this.uiElementPanelControl1.Children.Add(this.cancelButton);
            this.uiElementPanelControl1.Children.Add(this.removeButton);
            this.uiElementPanelControl1.Children.Add(this.saveButton);
            this.uiElementPanelControl1.Children.Add(this.replaceButton);
            this.uiElementPanelControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.uiElementPanelControl1.Location = new System.Drawing.Point(0, 258);
            this.uiElementPanelControl1.Name = "uiElementPanelControl1";
            this.uiElementPanelControl1.Size = new System.Drawing.Size(240, 36);
            this.uiElementPanelControl1.TabIndex = 1;
            // 
            // cancelButton
            // 
            this.cancelButton.ForeColor = Styles.Button.Default.Text;
            this.cancelButton.BackColor = Styles.Button.Default.Normal;
            this.cancelButton.PressedBackground.BackColor = Styles.Button.Default.Pressed;
            this.cancelButton.FocusedBackground.BorderThickness = 0;
            this.cancelButton.DisabledBackground.BorderThickness = 0;
            this.cancelButton.BorderThickness = 0;
            this.cancelButton.RoundedCornerRadius = 0;
            this.cancelButton.BorderThickness = 0;
            this.cancelButton.FocusedBackground.BorderColor = System.Drawing.Color.Transparent;
            this.cancelButton.Layout = new Resco.UIElements.ElementLayout(Resco.UIElements.HAlignment.Left, Resco.UIElements.VAlignment.Top, 4, 5, 0, 0, 54, 28);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Text = "[Cancel]";
            this.cancelButton.Click += new Resco.UIElements.UIMouseEventHandler(this.cancelButton_Click);
            // 
            // removeButton
            // 
            this.removeButton.ForeColor = Styles.Button.Default.Text;
            this.removeButton.BackColor = Styles.Button.Default.Normal;
            this.removeButton.PressedBackground.BackColor = Styles.Button.Default.Pressed;
            this.removeButton.FocusedBackground.BorderThickness = 0;
            this.removeButton.DisabledBackground.BorderThickness = 0;
            this.removeButton.BorderThickness = 0;
            this.removeButton.RoundedCornerRadius = 0;
            this.removeButton.BorderThickness = 0;
            this.removeButton.FocusedBackground.BorderColor = System.Drawing.Color.Transparent;
            this.removeButton.Layout = new Resco.UIElements.ElementLayout(Resco.UIElements.HAlignment.Left, Resco.UIElements.VAlignment.Top, 122, 5, 0, 0, 54, 28);
            this.removeButton.Name = "removeButton";
            this.removeButton.TabIndex = 1;
            this.removeButton.Text = "[Remove]";
            this.removeButton.Click += new Resco.UIElements.UIMouseEventHandler(this.removeButton_Click);
            // 
            // saveButton
            // 
            this.saveButton.ForeColor = Styles.Button.Default.Text;
            this.saveButton.BackColor = Styles.Button.Default.Normal;
            this.saveButton.PressedBackground.BackColor = Styles.Button.Default.Pressed;
            this.saveButton.FocusedBackground.BorderThickness = 0;
            this.saveButton.DisabledBackground.BorderThickness = 0;
            this.saveButton.BorderThickness = 0;
            this.saveButton.RoundedCornerRadius = 0;
            this.saveButton.BorderThickness = 0;
            this.saveButton.Layout = new Resco.UIElements.ElementLayout(Resco.UIElements.HAlignment.Right, Resco.UIElements.VAlignment.Top, 0, 5, 5, 0, 54, 28);
            this.saveButton.Name = "saveButton";
            this.saveButton.TabIndex = 2;
            this.saveButton.Text = "[Save]";
            this.saveButton.Click += new Resco.UIElements.UIMouseEventHandler(this.saveButton_Click);
            // 
            // replaceButton
            // 
            this.replaceButton.ForeColor = Styles.Button.Default.Text;
            this.replaceButton.BackColor = Styles.Button.Default.Normal;
            this.replaceButton.PressedBackground.BackColor = Styles.Button.Default.Pressed;
            this.replaceButton.FocusedBackground.BorderColor = System.Drawing.Color.Transparent;
            this.replaceButton.RoundedCornerRadius = 0;
            this.replaceButton.FocusedBackground.BorderColor = System.Drawing.Color.Transparent;
            this.replaceButton.Layout = new Resco.UIElements.ElementLayout(Resco.UIElements.HAlignment.Left, Resco.UIElements.VAlignment.Top, 63, 5, 0, 0, 54, 28);
            this.replaceButton.Name = "replaceButton";
            this.replaceButton.TabIndex = 3;
            this.replaceButton.Text = "[Replace]";
            this.replaceButton.Click += new Resco.UIElements.UIMouseEventHandler(this.replaceButton_Click);
            this.replaceButton.BorderThickness = 0;
            this.replaceButton.DisabledBackground.BorderThickness = 0;
            this.replaceButton.FocusedBackground.BorderThickness = 0;
            // 
            // ImageCaptureForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.uiElementPanelControl1);
            this.Controls.Add(this.pictureBox);
            this.MinimizeBox = false;
            this.Name = "ImageCaptureForm";
            this.Text = "[Image Capture]";
            this.Load += new System.EventHandler(this.ImageCaptureForm_Load);
            this.uiElementPanelControl1.ResumeElementLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Image Capture Form Methods
        /// <summary>
        /// Initialize Constructor
        /// </summary>
        public ImageCaptureForm()
        {
            InitializeComponent();
            _lastCapturedImageFileName = "";
            bool createResult = false;
            _finishedEvent = new NamedEvent(true, false, "Brimeto.TerraFlex.ImageCapture.Finished", ref createResult);

            _ipcMonitor = new IPCMonitor(this);
            // The handler is subscribed here, before the monitor is started from Load, so every
            // IPC event finds it attached.
            _ipcMonitor.OnIPCEvent += new IPCMonitor.IPCEventHandler(OnIPCEvent);

            // The form stays hidden until a review needs it; until then the process only waits for
            // IPC requests.
            this.Visible = false;
        }

        private void ImageCaptureForm_Load(object sender, EventArgs e)
        {
            this.Visible = false;
            // Clears any result left from an earlier run before any request is served.
            StoreResult("");
            LoadParameters();
            // Monitoring starts only after parameters are loaded, so the first Start event sees
            // current settings. It starts from the message loop: during Load, Mono does not yet
            // report InvokeRequired to other threads, and an early Start would run off the UI thread.
            BeginInvoke(new MethodInvoker(_ipcMonitor.Start));
        } 
        /// <summary>
        /// Shows the proper image capture or review dialog
        /// </summary>
        private void ShowCaptureOrReview()
        {
            // Runs on the UI thread for each Start request. Parameters are reread every time, so
            // the caller can change them between requests.
            this.Activate();
            
            this.Visible = false;
            // The result is cleared first, so a request that ends in a cancel leaves an empty
            // value for the caller rather than the previous outcome.
            StoreResult("");
            LoadParameters();

            // Set UI element text
            cancelButton.Text = TerraFlexStrings.Cancel;
            removeButton.Text = TerraFlexStrings.Remove;
            saveButton.Text = TerraFlexStrings.Save;
            replaceButton.Text = TerraFlexStrings.Replace;
            this.Text = TerraFlexStrings.ImageCapture;

            // Disable certain UI buttons depending on the existing image and whether we are using device-based
            // or TerraFlex-based image review
            removeButton.Enabled = false;
            // Save stays disabled until CaptureImage succeeds. Remove is enabled only when a
            // review file was named.
            saveButton.Enabled = false;
            bool imageExists = (!string.IsNullOrEmpty(_existingImageFileName));
            removeButton.Enabled = imageExists;
            // With a ReviewFilename the stored image is shown. Otherwise the camera opens
            // directly, and passing false means a cancel there ends the request.
            if (imageExists)
            {
                ReviewImage(_existingImageFileName);
            }
            else 
            {
                CaptureImage(false);
            }
        }

        /// <summary>
        /// Thread-safe implementation of showing the image capture or image review dialog from an external IPC event
        /// </summary>
        /// <param name="eventType">Type of IPC event from an external application</param>
        delegate void SetIPCEventCallback(IPCMonitor.IPCEventType eventType);
        /// <summary>
        /// Called on the monitor thread. Invoke blocks that thread until the UI thread has handled
        /// the event, so the next named event is not read until then. Closing the form on Exit ends
        /// Application.Run in Program.
        /// </summary>
        private void OnIPCEvent(IPCMonitor.IPCEventType eventType)
        {
            // get event to show on form's UI thread
            if (this.InvokeRequired)
            {
                this.Invoke(new SetIPCEventCallback(OnIPCEvent), new object[] { eventType });
            }
            else
            {
                if (eventType == IPCMonitor.IPCEventType.Start)
                {
                    ShowCaptureOrReview();
                }
                else if (eventType == IPCMonitor.IPCEventType.Exit)
                {
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Opens an existing image
        /// </summary>
        /// <param name="imageFilePath">Existing image</param>
        private void ReviewImage(string imageFilePath)
        {
            // Any failure in the imaging calls below falls through to the catch at the end.
            try
            {
                using (WaitCursor cursor = new WaitCursor())
                {
                    pictureBox.Image = null;
                    // A missing file is not treated as an error: the form is still shown, with an
                    // empty picture box.
                    if (File.Exists(imageFilePath))
                    {
                        // This hybrid method of opening an image works well on PPC2003 and later OS, however there
                        // is an issue with CF.NET v2.0 and .NET v1.1 producing an out-of-memory exception if running on 
                        //    a WinMobile 5.0 device with a 5 megapixel camera.  
                        // A workaround is to either not review the image, or to review it in the CFMIL implementation

                        // Determine image dimensions to display
                        OpenNETCF.Drawing.Imaging.ImagingFactory imagingFactory = new OpenNETCF.Drawing.Imaging.ImagingFactoryClass();
                        OpenNETCF.Drawing.Imaging.IImage inputImage;
                        imagingFactory.CreateImageFromFile(imageFilePath, out inputImage);
                        OpenNETCF.Drawing.Imaging.ImageInfo inputImageInfo;
                        inputImage.GetImageInfo(out inputImageInfo);

                        // Fits the image inside the picture box while keeping its aspect ratio.
                        // Example: a 2048x1536 image (aspect 1.333) placed in a 240x258 box
                        // (aspect 0.930) is the wider of the two, so the width becomes 240 and the
                        // height 240/1.333 = 180.
                        float aspect = (float)inputImageInfo.Width / inputImageInfo.Height;
                        float targetAspect = (float)pictureBox.Width / pictureBox.Height;

                        uint width, height;
                        if (aspect > targetAspect)
                        {
                            width = (uint)pictureBox.Width;
                            height = (uint)(pictureBox.Width / aspect);
                        }
                        else
                        {
                            // A taller image matches the box height and scales its width. Example:
                            // 1536x2048 (aspect 0.75) placed in a 240x258 box gives height 258 and
                            // width 258*0.75 = 193.5, truncated to 193.
                            height = (uint)pictureBox.Height;
                            width = (uint)(pictureBox.Height * aspect);
                        }

                        // Create target image scaled to the picture box dimensions
                        OpenNETCF.Drawing.Imaging.IBitmapImage scaledBitmap;
                        // The scaled copy keeps the source pixel format when it is one of the four
                        // handled formats, and uses 24bpp RGB otherwise.
                        System.Drawing.Imaging.PixelFormat pixelFormat = GetImagePixelFormat(inputImageInfo.PixelFormat);

                        imagingFactory.CreateBitmapFromImage(
                            inputImage,
                            width,
                            height,
                            pixelFormat,
                            OpenNETCF.Drawing.Imaging.InterpolationHint.InterpolationHintDefault,
                            out scaledBitmap);

                        pictureBox.Image = OpenNETCF.Drawing.Imaging.ImageUtils.IBitmapImageToBitmap(scaledBitmap);
                    }
                    // The form is shown even when the file did not exist, so the buttons stay
                    // reachable.
                    this.Visible = true; 
                } 
            }
            catch (Exception ex)
            {
                // On failure the error is logged, the form hidden, the image captured in this request
                // (if any) written as the result, and the caller signalled.
                Log.Instance.ErrorFormat("Error opening image {0}.  Detail: {1}", imageFilePath, ex.Message);
                this.Visible = false;
                if (!string.IsNullOrEmpty(_lastCapturedImageFileName))
                    StoreResult("Captured=" + _lastCapturedImageFileName);
                _finishedEvent.Set();
            }
        }

        /// <summary>
        /// If any of the supported pixel formats is given, use 
        /// the PixelFormat, otherwise return Format24BppRgb and request the whole image to be 
        /// rendered in 24BppRgb format
        /// </summary>
        /// <param name="imagePixelFormat">Try to use this pixel format</param>
        /// <returns>Valid PixelFormat</returns>
        private System.Drawing.Imaging.PixelFormat GetImagePixelFormat(System.Drawing.Imaging.PixelFormat imagePixelFormat)
        {
            // Example: a 32bpp ARGB source is not listed here, so its scaled copy is requested as
            // Format24bppRgb.
            switch (imagePixelFormat)
            {
                case (System.Drawing.Imaging.PixelFormat.Format16bppRgb555):
                    return imagePixelFormat;
                case (System.Drawing.Imaging.PixelFormat.Format16bppRgb565):
                    return imagePixelFormat;
                case (System.Drawing.Imaging.PixelFormat.Format24bppRgb):
                    return imagePixelFormat;
                case (System.Drawing.Imaging.PixelFormat.Format32bppRgb):
                    return imagePixelFormat;
            }
            return System.Drawing.Imaging.PixelFormat.Format24bppRgb;
        }

        /// <summary>
        /// Starts the camera capture dialog and captures an image into the specified application 
        /// directory, replacing an existing one as appropriate.
        /// </summary>
        private void CaptureImage(bool fromReplace)
        {
            // Set only after the file has been moved. It decides whether the review or handoff at
            // the end of the method runs.
            bool imageCaptured = false;

            if (_cameraCaptureDlg == null)
            {
                _cameraCaptureDlg = new Microsoft.WindowsMobile.Forms.CameraCaptureDialog();
            }
            // These settings are reapplied on every call because the dialog object is reused.
            _cameraCaptureDlg.Mode = Microsoft.WindowsMobile.Forms.CameraCaptureMode.Still;
            _cameraCaptureDlg.Owner = this;
            _cameraCaptureDlg.StillQuality = Microsoft.WindowsMobile.Forms.CameraCaptureStillQuality.High;

            _cameraCaptureDlg.Title = TerraFlexStrings.Camera;

            try
            {
                // ShowDialog blocks the UI thread until the camera UI returns.
                if (_cameraCaptureDlg.ShowDialog() == DialogResult.OK)
                {
                    // The extension is checked before the file's existence. An unsupported type
                    // ends the request without storing a result.
                    if (!IsSupportedImageFormat(_cameraCaptureDlg.FileName))
                    {
                        MessageBox.Show("The captured file is not a supported image type.");
                        this.Visible = false;
                        _finishedEvent.Set();
                    }
                    else if (File.Exists(_cameraCaptureDlg.FileName))
                    {
                        _lastCapturedImageFileName = _cameraCaptureDlg.FileName;

                        // Move (rename) the captured image to a numbered filename in the output directory
                        string imageDirectory = (!string.IsNullOrEmpty(_outputImageDirectory) && Directory.Exists(_outputImageDirectory))
                            ? _outputImageDirectory : DeviceSpecific.GetCameraAppDirectory();
  
                        string imageFilePath = GenerateFileName(imageDirectory);
						
                        // The camera's file is moved, not copied, so its original path is gone
                        // afterwards. Both fields then point at the new name, and a later Replace
                        // numbers its file from it.
                        File.Move(_lastCapturedImageFileName, imageFilePath);
                        _lastCapturedImageFileName = imageFilePath;

                        _existingImageFileName = _lastCapturedImageFileName;

                        Log.Instance.InfoFormat("Captured image, {0}", _lastCapturedImageFileName);
                        imageCaptured = true;
                    }
                    else
                    {
                        // Capture was cancelled by the user
                        imageCaptured = false;
                        this.Visible = false;
                        _finishedEvent.Set();
                    }
                }
                else
                {
                    // fromReplace is true only when called from the Replace button. With in-form
                    // review, cancelling a replace keeps the current review on screen without
                    // ending the request.
                    if (fromReplace && !_useDeviceReview)
                    {
                        // Means they cancelled after trying to replace an image, and they do not return to the 
                        // device-based image review window.  Stay in this window and wait for another capture or cancel.
                        this.Visible = true;
                        return;
                    }

                    // Closest equivalent to cancel
                    this.Visible = false;
                    _finishedEvent.Set();
                }
            }
            catch (Exception e)
            {
                Log.Instance.Error("Exception in Image Capture application", e);
                MessageBox.Show(TerraFlexStrings.CouldNotOpenCamera);
                this.Visible = false;
                _finishedEvent.Set();
            }

            // This is also reached after failures, but imageCaptured is true only after a
            // successful move.
            if (imageCaptured)
            {
                saveButton.Enabled = true;
                removeButton.Enabled = false;
                if (_useDeviceReview)
                {
                    // Return control to the calling application and let it review the image.  An external
                    // call will re-activate this image capture app when the user either saves or removes
                    // the image.
                    this.Visible = false;
                    StoreResult("Captured=" + _lastCapturedImageFileName);
                    _finishedEvent.Set();
                }
                else
                {
                    // In-form review shows the new image, and Save then writes its path as the
                    // result.
                    ReviewImage(_lastCapturedImageFileName);
                }
            } 
        }
        
        /// <summary>
        /// Gets the initialization parameters via the registry
        /// </summary>
        private void LoadParameters()
        {
            // Uses a key under HKEY_CURRENT_USER named from ProductInfo.FieldFolderName.
            // StoreResult writes to the same key, and it is created if absent.
            string registryPath = @"Software\Brimeto\" + ProductInfo.FieldFolderName;
            RegistryKey regParameters;
            if ((regParameters = Registry.CurrentUser.OpenSubKey(registryPath, true)) == null)
            {
                regParameters = Registry.CurrentUser.CreateSubKey(registryPath);
            }
            string reviewType = (string)regParameters.GetValue("ReviewType", null);
            // Only useReview, in any letter case, selects in-form review. For example, USEREVIEW
            // selects it, while a missing or empty value, or any other text, selects device
            // review.
            _useDeviceReview = (reviewType == null || reviewType.Length == 0 || string.Compare(reviewType, "useReview", true) != 0) ? true : false;

            _outputImageDirectory = (string)regParameters.GetValue("OutputFolder", null);
            if (_outputImageDirectory == null || _outputImageDirectory.Length == 0)
            {
                // Empty strings are normalized to null.
                _outputImageDirectory = null;
            }
  
            _existingImageFileName = (string)regParameters.GetValue("ReviewFilename", null);
            if (_existingImageFileName == null || _existingImageFileName.Length == 0)
            {
                _existingImageFileName = null;
            }
            regParameters.Close();

            // Cleared so that a capture from an earlier request is not reported again.
            _lastCapturedImageFileName = null;
        }

        /// <summary>
        /// Stores the image capture results in the application registry folder
        /// </summary>
        /// <param name="value">Output filename value</param>
        private void StoreResult(string value)
        {
            string registryPath = @"Software\Brimeto\" + ProductInfo.FieldFolderName;
            RegistryKey regkey;
            if ((regkey = Registry.CurrentUser.OpenSubKey(registryPath, true)) == null)
            {
                regkey = Registry.CurrentUser.CreateSubKey(registryPath);
            }
            // The values written are empty (at the start of a request), "Captured=" plus a path,
            // or "Remove".
            regkey.SetValue("ImageCaptureResult", value);
            regkey.Close();
        }
        
        /// <summary>
        /// Determines if a proposed image format is a supported image format
        /// </summary>
        /// <param name="filePath">image filename</param>
        /// <returns>whether the image format is supported</returns>
        private bool IsSupportedImageFormat(string filePath)
        {
            // The extension is compared in uppercase, so photo.Jpg passes. A file without an
            // extension yields an empty string and fails.
            switch (Path.GetExtension(filePath).ToUpper())
            {
                case ".BMP":
                case ".GIF":
                case ".JPEG":
                case ".PNG":
                case ".JPG":
                case ".TIF":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Generates a file name, sequentially numbered, based on the output folder's existing contents
        /// </summary>
        /// <param name="folder">Folder where image will be stored</param>
        /// <returns>image filename</returns>
        private string GenerateFileName(string folder)
        {
            // Numbering continues from the existing image's name. Example: IMG00042.jpg parses
            // 00042 to 42, so the first candidate is IMG00043.jpg.
            int imageNumber = 0;

            if (!string.IsNullOrEmpty(_existingImageFileName))
            {
                // Parse the image filename for the image number
                string baseFileName = Path.GetFileNameWithoutExtension(_existingImageFileName);
                // The first three characters are skipped whatever they are. A name of three
                // characters or fewer, or one with a non-numeric tail, leaves the count at 0, so
                // numbering starts at IMG00001.jpg.
                if (baseFileName.Length > 3)
                {
                    try
                    {
                        imageNumber = Int32.Parse(baseFileName.Substring(3));
                    }
                    catch
                    { 
                    }
                }
            }

            string imageFilePath;
            // Increments until a name is free in the target folder, skipping numbers already
            // taken. D5 pads to five digits, and larger numbers simply get longer.
            do
            {
                ++imageNumber;
                imageFilePath = Path.Combine(folder, "IMG" + imageNumber.ToString("D5") + ".jpg");
            }
            while (File.Exists(imageFilePath));
            
            return imageFilePath;
        }

        #endregion

        #region UIElement.Click Event Handlers
        /// <summary>
        /// Each click only queues its handler with BeginInvoke, so the click event returns before
        /// any dialog opens or the form is hidden.
        /// </summary>
        private void cancelButton_Click(object sender, Resco.UIElements.UIMouseEventArgs e)
        {
            BeginInvoke(new MethodInvoker(cancelButton_ClickHandler));
        }
        private void replaceButton_Click(object sender, Resco.UIElements.UIMouseEventArgs e)
        {
            BeginInvoke(new MethodInvoker(replaceButton_ClickHandler));
        }
        private void removeButton_Click(object sender, Resco.UIElements.UIMouseEventArgs e)
        {
            BeginInvoke(new MethodInvoker(removeButton_ClickHandler));
        }
        private void saveButton_Click(object sender, Resco.UIElements.UIMouseEventArgs e)
        {
            BeginInvoke(new MethodInvoker(saveButton_ClickHandler));
        }

        /// <summary>
        /// Cancel ends the request without writing a result. The caller reads whatever StoreResult
        /// last wrote, which is empty after the start of a request.
        /// </summary>
        private void cancelButton_ClickHandler()
        {
            this.Visible = false;
            _finishedEvent.Set();
        }

        private void replaceButton_ClickHandler()
        {
            CaptureImage(true);
        }

        /// <summary>
        /// Remove is reported as the literal result "Remove"; the image file itself is not deleted
        /// here.
        /// </summary>
        private void removeButton_ClickHandler()
        {
            this.Visible = false;
            StoreResult("Remove");
            _finishedEvent.Set();
        }

        /// <summary>
        /// Save reports the image captured during this request.
        /// </summary>
        private void saveButton_ClickHandler()
        {
            this.Visible = false;
            StoreResult("Captured=" + _lastCapturedImageFileName);
            _finishedEvent.Set();
        }

        #endregion
    }
}
