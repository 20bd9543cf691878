// The Reconciled? button setter: tick (image 4) or cross (image 5) from the Hidden reconciliation flags.
using AddinExpress.MSO;

namespace LorraRex
{
    public class ReconciliationButtonSetter
    {
        private readonly ADXRibbonButton btnReconciled;

        /// <summary>
        /// Without an argument, the button is looked up on the add-in's ribbon tab by its id.
        /// </summary>
        public ReconciliationButtonSetter()
            : this(ButtonRetrieval.GetButtonFromRibbon(AddinModule.CurrentInstance.tabLorraRex, "btnReconciled"))
        {
        }

        public ReconciliationButtonSetter(ADXRibbonButton btnReconciled)
        {
            this.btnReconciled = btnReconciled;
        }

        public void SetReconciledButton(string sheetName)
        {
            isReconciled state = new ReconcilationCheck(sheetName).CheckIfReconciled();
            // Any state other than Reconciled shows image 5, including Not_applicable. In that
            // case the button is also disabled.
            btnReconciled.Enabled = state != isReconciled.Not_applicable;
            btnReconciled.Image = state == isReconciled.Reconciled ? 4 : 5;
        }
    }
}
