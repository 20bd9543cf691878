/*
 * Overrides only the OK action: the chosen journal range is uploaded through LWSIFirm_Jnl_Upload
 * instead of X_Jnl_Upload_LORLEDOR. Loading, numbering and recording the last posted journal are
 * inherited from frmJnlUpload_LORLEDOR.
 */
using System;

namespace LorraRex
{
    class frmJnlUpload_LORLEDOR_iFirm : frmJnlUpload_LORLEDOR
    {
        public override void cmdOk_Click(object sender, EventArgs e)
        {
            try
            {
                var jnlFrom = Convert.ToInt32(CboFrom.Text);
                var jnlTo = Convert.ToInt32(CboTo.Text);
                LWSIFirm_Jnl_Upload thisUpload = new LWSIFirm_Jnl_Upload(JSheet.Name, jnlFrom, jnlTo);
                Close();
                // A positive return updates rLastPosted and locks the journals through the
                // inherited SetLastJournalPosted.
                int lastJnlPosted = thisUpload.UploadJournals(false, true);
                if (lastJnlPosted > 0)
                {
                    SetLastJournalPosted(lastJnlPosted);
                }
            }
            catch (Exception ex)
            {
                ErrorLog errLog = new ErrorLog(ex, false);
            }
        }
    }
}
