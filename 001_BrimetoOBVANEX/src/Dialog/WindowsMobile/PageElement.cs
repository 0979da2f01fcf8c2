/*
 * Marks the start of a dialog page: it reports caption changes to the view's page header and makes
 * the view refresh the page's not-applicable label when its read-only state changes.
 */
using System.Windows.Forms;
using Resco.UIElements;
using Brimeto.MGISSDK.Utilities;
namespace Brimeto.OBVANEX.Dialog.WindowsMobile
{
    public class PageElement : Element
    {
        public delegate void PageHeaderCaptionChangedEventHandler(int pageIndex, string caption);

        public event PageHeaderCaptionChangedEventHandler PageHeaderCaptionChanged;

        public override bool ReadOnly
        {
            get
            {
                return base.ReadOnly;
            }
            set
            {
                // Refreshes the label only when the value really changes.
                bool shouldRefresh = value != base.ReadOnly;

                base.ReadOnly = value;

                if(shouldRefresh && this.DialogView != null)
                    this.DialogView.ShowNotApplicableLabel(this);
            }
        }

        public override string Caption
        {
            get
            {
                return base.Caption;
            }
            set
            {
                // Raised with the new caption and the page index before the caption is stored.
                if (this.PageHeaderCaptionChanged != null)
                {
                    PageHeaderCaptionChanged(this.PageIndex, value);
                }
                base.Caption = value;
            }
        }

        public PageElement(string caption)
            : base(caption)    
        {
            // An empty caption becomes * so the page still counts as captioned when the view
            // builds pages.
            if (caption == "")
            {
                base.Caption = "*";
            }
        }
       
    }
}
