/*
 * Base class for the app's MvvmCross views on Windows Mobile: a UserControl that holds a data
 * context and hands action bar, focus and keyboard work to the MvxMainForm singleton. The internal
 * Raise methods each call one protected virtual hook, so subclasses override the hooks. The
 * default hooks do nothing, with two exceptions: OnViewWillDisappear hides the keyboard and shows
 * the action bar again, and OnBack, OnSave, OnCancel and OnClose close the view.
 */
using System.Drawing;
using System.Windows.Forms;

using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.WindowsMobile.Views;
using Cirrious.MvvmCross.Views;
using Cirrious.CrossCore.Core;
using System.ComponentModel;
using MTUtility = Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.WindowsMobile
{
    public class MvxWindowsMobileView : UserControl, IMvxWindowsMobileView
    {
        private IContainer components;

        #region IMvxView

        /// <summary>
        /// Single store behind both DataContext and ViewModel.
        /// </summary>
        private object _dataContext;

        public IMvxViewModel ViewModel
        {
            // Returns null when the data context is not an IMvxViewModel.
            get { return DataContext as IMvxViewModel; }
            set { DataContext = value; }
        }

        public object DataContext
        {
            get { return _dataContext; }
            set { _dataContext = value; }
        }

        #endregion

        #region MainForm properties

        /// <summary>
        /// Every view reads MvxMainForm.Instance, so all members below act on the one shared main
        /// form.
        /// </summary>
        public MvxMainForm MainForm
        {
            get { return MvxMainForm.Instance; }
        }

        public ActionBar MainActionBar
        {
            get { return MainForm.MainActionBar; }
        }

        #endregion

        #region Main Form Member Methods

        /// <summary>
        /// The title lives on the shared action bar, so setting it changes what the bar shows for
        /// whichever view is displayed.
        /// </summary>
        public string Title
        {
            get { return MainActionBar.Title; }
            set { MainActionBar.Title = value; }
        }

        public bool IsActive
        {
            // Asks the main form whether this view is its active one.
            get { return MainForm.IsActiveView(this); }
        }

        public bool NoHistory
        {
            get;
            set;
        }

        public bool KeepAliveWhenClosed
        {
            get;
            set;
        }

        public void ShowView()
        {
            MainForm.ShowView(this);
        }

        public void Close()
        {
            MainForm.CloseView(this);
        }

        /// <summary>
        /// False by default; ShowPopup is likewise empty here.
        /// </summary>
        public virtual bool IsPopup
        {
            get { return false; }
        }

        public virtual void ShowPopup()
        {
        }

        #endregion

        #region Main Form Public Members Methods

        public void HideMainActionBar()
        {
            MainForm.MainActionBar.Visible = false;
        }

        public void ShowMainActionBar()
        {
            MainForm.MainActionBar.Visible = true;
        }

        /// <summary>
        /// Moves focus to the action bar, taking it away from any input control in the view.
        /// </summary>
        public void GiveAwayFocus()
        {
            MainActionBar.Focus();
        }

        public void ShowKeyboard(bool numeric)
        {
            MainForm.ShowKeyboard(numeric);
        }

        public void ShiftKeyboard(bool shift)
        {
            MainForm.ShiftKeyboard(shift);
        }

        public void HideKeyboard()
        {
            MainForm.HideKeyboard();
        }

        public bool IsKeyboardVisible
        {
            get { return MainForm.IsKeyboardVisible; }
        }

        public void HideMicrosoftSip()
        {
            MainForm.HideMicrosoftSip();
        }

        #endregion

        #region Main Form Internal Members Methods

        /// <summary>
        /// Each Raise method only forwards to the matching protected hook, so subclasses change
        /// behaviour by overriding the hook.
        /// </summary>
        internal void RaiseViewLoaded()
        {
            OnViewLoaded();
        }

        internal void RaiseViewWillAppear()
        {
            OnViewWillAppear();
        }

        internal void RaiseViewDidAppear()
        {
            OnViewDidAppear();
        }

        internal void RaiseViewWillDisappear()
        {
            OnViewWillDisappear();
        }

        internal void RaiseViewClosed()
        {
            OnViewClosed();
        }

        internal void RaiseAppClosing()
        {
            OnAppClosing();
        }

        internal void RaiseAppAboutToMinimize()
        {
            OnAppAboutToMinimize();
        }

        internal void RaiseAppMinimizing()
        {
            OnAppMinimizing();
        }

        internal void RaiseAppMinimized()
        {
            OnAppMinimized();
        }

        internal void RaiseAppMaximized()
        {
            OnAppMaximized();
        }

        internal void RaiseDeviceResumed()
        {
            OnDeviceResumed();
        }

        internal void RaisePopupDisplayed()
        {
            OnPopupDisplayed();
        }

        internal void RaisePopupClosed()
        {
            OnPopupClosed();
        }

        internal void RaiseBack()
        {
            OnBack();
        }

        internal void RaiseSave()
        {
            OnSave();
        }

        internal void RaiseCancel()
        {
            OnCancel();
        }

        internal void RaiseClose()
        {
            OnClose();
        }

        internal void RaiseNew()
        {
            OnNew();
        }

        internal void RaiseOptions()
        {
            OnOptions();
        }

        internal void RaiseSearch()
        {
            OnSearch();
        }

        internal void RaiseSpinner(string text)
        {
            OnSpinner(text);
        }

        internal void RaiseActionBarButtonClick(string buttonName)
        {
            OnActionBarButtonClick(buttonName);
        }

        #endregion

        #region Main Form Protected Methods

        protected virtual void OnViewLoaded()
        {
        }

        protected virtual void OnViewWillAppear()
        {
        }

        protected virtual void OnViewDidAppear()
        {
        }

        /// <summary>
        /// Leaves the shared main form ready for the next view, with the keyboard hidden and the
        /// action bar visible.
        /// </summary>
        protected virtual void OnViewWillDisappear()
        {
            HideKeyboard();
            ShowMainActionBar();
        }

        protected virtual void OnViewClosed()
        {
        }

        protected virtual void OnAppClosing()
        {
        }

        protected virtual void OnAppAboutToMinimize()
        {
        }

        protected virtual void OnAppMinimizing()
        {
        }

        protected virtual void OnAppMinimized()
        {
        }

        protected virtual void OnAppMaximized()
        {
        }

        protected virtual void OnPopupDisplayed()
        {
        }

        protected virtual void OnPopupClosed()
        {
        }

        protected virtual void OnDeviceResumed()
        {
        }

        /// <summary>
        /// Back, save, cancel and close all end in Close unless a subclass overrides them.
        /// </summary>
        protected virtual void OnBack()
        {
            Close();
        }

        protected virtual void OnSave()
        {
            Close();
        }

        protected virtual void OnCancel()
        {
            Close();
        }

        protected virtual void OnClose()
        {
            Close();
        }

        protected virtual void OnNew()
        {
        }

        protected virtual void OnOptions()
        {
        }

        protected virtual void OnSearch()
        {
        }

        protected virtual void OnSpinner(string text)
        {
        }

        protected virtual void OnActionBarButtonClick(string buttonName)
        {
        }

        #endregion

        public MvxWindowsMobileView()
        {
            InitializeComponent();
            // Views stay alive after closing unless this is set to false.
            this.KeepAliveWhenClosed = true;            
        }

        /// <summary>
        /// Design base of 240x294 at 96 DPI, scaled by DPI.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(240, 294);
        }  
    }
}
