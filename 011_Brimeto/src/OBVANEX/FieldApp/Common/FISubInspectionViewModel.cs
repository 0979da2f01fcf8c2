/*
 * Declares a form view model that adds nothing beyond calling the base FormViewModel constructor.
 */
#region Using Directives

using Brimeto.MGISSDK;

#endregion

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class FISubInspectionViewModel : FormViewModel
    {
        #region Ctors
        
        public FISubInspectionViewModel()
            : base()
        {
        }
        #endregion
    }
}
