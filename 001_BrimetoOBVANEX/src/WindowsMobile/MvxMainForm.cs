using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.WindowsMobile.Dialog;

namespace Brimeto.OBVANEX.WindowsMobile
{
    /// <summary>
    /// The single full-screen form of the app: the main action bar on top, the active view below
    /// it and the on-screen keyboard at the bottom. Views are kept in a history; the last one is
    /// active, and closing it shows the one before, or ends the form when none is left. The form
    /// drives the views' lifecycle and turns action bar buttons into their actions.
    /// </summary>
    public class MvxMainForm : Form
    {
        private static MvxMainForm _instance;

        private readonly ActionBar _mainActionBar;
        private readonly Panel _viewPanel;
        private readonly KeyboardPanel _keyboard;
        private readonly SIPManager _sipManager = new SIPManager();
        private readonly List<MvxWindowsMobileView> _history = new List<MvxWindowsMobileView>();
        private ResumeDetector _resumeDetector;
        private bool _minimized;

        /// <summary>
        /// The form last created; every view forwards its calls to it.
        /// </summary>
        public static MvxMainForm Instance
        {
            get { return _instance; }
        }

        public MvxMainForm()
        {
            _instance = this;

            SuspendLayout();
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            Bounds = Screen.PrimaryScreen.Bounds;
            KeyPreview = true;

            _mainActionBar = new ActionBar();
            _mainActionBar.IsMainActionBar = true;
            _mainActionBar.ButtonClick += new ButtonClickEventHandler(MainActionBar_ButtonClick);

            _viewPanel = new Panel();
            _keyboard = new KeyboardPanel();

            Controls.Add(_viewPanel);
            Controls.Add(_keyboard);
            Controls.Add(_mainActionBar);
            ResumeLayout(true);
        }

        public ActionBar MainActionBar
        {
            get { return _mainActionBar; }
        }

        public MvxWindowsMobileView ActiveView
        {
            get { return _history.Count > 0 ? _history[_history.Count - 1] : null; }
        }

        public bool IsActiveView(MvxWindowsMobileView view)
        {
            return view != null && view == ActiveView;
        }

        #region Views

        /// <summary>
        /// Makes the view the active one; a popup view shows itself over the active view instead.
        /// A view that was shown before moves back to the top of the history, and a NoHistory view
        /// is closed as soon as another one covers it.
        /// </summary>
        public void ShowView(MvxWindowsMobileView view)
        {
            MvxWindowsMobileView previous = ActiveView;
            if (view.IsPopup)
            {
                if (previous != null)
                    previous.RaisePopupDisplayed();
                view.ShowPopup();
                if (previous != null)
                    previous.RaisePopupClosed();
                return;
            }
            if (view == previous)
                return;

            if (previous != null)
            {
                previous.RaiseViewWillDisappear();
                previous.Visible = false;
                if (previous.NoHistory)
                {
                    _history.Remove(previous);
                    EndView(previous);
                }
            }

            _history.Remove(view);
            _history.Add(view);
            if (view.Parent != _viewPanel)
            {
                view.Visible = false;
                view.Dock = DockStyle.Fill;
                _viewPanel.Controls.Add(view);
                view.RaiseViewLoaded();
            }
            Appear(view);
        }

        /// <summary>
        /// Closes the view; when it was the active one the one before it is shown, and closing the
        /// last view closes the form.
        /// </summary>
        public void CloseView(MvxWindowsMobileView view)
        {
            bool active = IsActiveView(view);
            if (active)
            {
                view.RaiseViewWillDisappear();
                view.Visible = false;
            }
            if (!_history.Remove(view))
                return;
            EndView(view);

            if (!active)
                return;
            if (ActiveView != null)
                Appear(ActiveView);
            else
                Close();
        }

        private void Appear(MvxWindowsMobileView view)
        {
            view.RaiseViewWillAppear();
            view.Visible = true;
            view.BringToFront();
            view.RaiseViewDidAppear();
        }

        /// <summary>
        /// A closed view stays on the form for a later ShowView unless KeepAliveWhenClosed is off.
        /// </summary>
        private void EndView(MvxWindowsMobileView view)
        {
            view.RaiseViewClosed();
            if (!view.KeepAliveWhenClosed)
            {
                _viewPanel.Controls.Remove(view);
                view.Dispose();
            }
        }

        private void MainActionBar_ButtonClick(object sender, ButtonClickEventArgs e)
        {
            MvxWindowsMobileView view = ActiveView;
            if (view == null)
                return;
            const string spinnerPrefix = "Spinner|";
            switch (e.Name)
            {
                case "Back":
                    view.RaiseBack();
                    break;
                case "Close":
                    view.RaiseClose();
                    break;
                case "Cancel":
                    view.RaiseCancel();
                    break;
                case "Save":
                    view.RaiseSave();
                    break;
                case "New":
                    view.RaiseNew();
                    break;
                case "Search":
                    view.RaiseSearch();
                    break;
                case "Options":
                    view.RaiseOptions();
                    break;
                default:
                    if (e.Name != null && e.Name.StartsWith(spinnerPrefix))
                        view.RaiseSpinner(e.Name.Substring(spinnerPrefix.Length));
                    else
                        view.RaiseActionBarButtonClick(e.Name);
                    break;
            }
        }

        #endregion

        #region Keyboard

        public void ShowKeyboard(bool numeric)
        {
            _keyboard.ShowKeyboard(numeric);
        }

        public void ShiftKeyboard(bool shift)
        {
            _keyboard.ShiftForNextKey(shift);
        }

        public void HideKeyboard()
        {
            _keyboard.HideKeyboard();
        }

        public bool IsKeyboardVisible
        {
            get { return _keyboard.IsVisible; }
        }

        /// <summary>
        /// Hides the system's soft input panel, which the app's own keyboard replaces.
        /// </summary>
        public void HideMicrosoftSip()
        {
            _sipManager.Enabled = false;
        }

        #endregion

        #region Form

        /// <summary>
        /// The views fill the space between the action bar (when shown) and the keyboard (when
        /// shown), which docks itself at the bottom.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (_mainActionBar == null)
                return;
            Size client = ClientSize;
            _mainActionBar.Bounds = new Rectangle(0, 0, client.Width, Display.ScaleY(30));
            int top = _mainActionBar.Visible ? _mainActionBar.Bottom : 0;
            int bottom = _keyboard.IsVisible ? _keyboard.Top : client.Height;
            _viewPanel.Bounds = new Rectangle(0, top, client.Width, Math.Max(0, bottom - top));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            _resumeDetector = new ResumeDetector(delegate { BeginInvoke(new Action(RaiseDeviceResumed)); });
            _resumeDetector.Start();
        }

        private void RaiseDeviceResumed()
        {
            if (ActiveView != null)
                ActiveView.RaiseDeviceResumed();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            MvxWindowsMobileView view = ActiveView;
            if (WindowState == FormWindowState.Minimized && !_minimized)
            {
                _minimized = true;
                if (view != null)
                {
                    view.RaiseAppMinimizing();
                    view.RaiseAppMinimized();
                }
            }
            else if (WindowState != FormWindowState.Minimized && _minimized)
            {
                _minimized = false;
                if (view != null)
                    view.RaiseAppMaximized();
            }
        }

        /// <summary>
        /// The hardware back key (Escape here) is the view's Back action.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.KeyCode == Keys.Escape && ActiveView != null)
            {
                e.Handled = true;
                ActiveView.RaiseBack();
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            foreach (MvxWindowsMobileView view in _history.ToArray())
                view.RaiseAppClosing();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (_resumeDetector != null)
            {
                _resumeDetector.Stop();
                _resumeDetector = null;
            }
            base.OnFormClosed(e);
        }

        #endregion
    }
}
