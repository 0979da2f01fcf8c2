/*
 * View model for the tutorial screen: NextCommand raises NextPage to whatever the view subscribed,
 * and CloseCommand navigates back, while Initialize ignores its data.
 */
using System;

using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;

using Brimeto.OBVANEX.FieldApp.Core.Services;
using Brimeto.OBVANEX.FieldApp.Interfaces;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class TutorialViewModel : ViewModelBaseEx
    {
        public event EventHandler NextPage;

        public TutorialViewModel()
            : base(ViewModelLocator.TutorialViewKey)
        {
        }

        public override void Initialize( object data )
        {
        }

        /// <summary>
        /// Each read builds a new RelayCommand and nothing is cached, so a binding that reads the
        /// property twice gets two separate command objects.
        /// </summary>
        public RelayCommand NextCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        // Skipping the call when nobody has subscribed avoids a
                        // NullReferenceException.
                        if ( NextPage != null )
                            NextPage(this, EventArgs.Empty);
                    }
                );
            }
        }

        public RelayCommand CloseCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        ViewNavigator.GoBack();
                    }
                );
            }
        }
    }
}
