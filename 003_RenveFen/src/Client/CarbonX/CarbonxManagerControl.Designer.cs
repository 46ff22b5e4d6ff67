using System.Linq;

namespace RenveFen.Client.CarbonX
{
    partial class CarbonxManagerControl
    {
        private string ChangeBoolToFormMarking(bool marking
        )
        {
            if (!marking)
            {
                return "";
            }

            return "X";
        }

        private (string code, string category) SplitIPCCCodeAndSourceCategoryActivity(
            string ipccCodeAndSourceCategory
        )
        {
            int separatorIndex = ipccCodeAndSourceCategory.IndexOf(" - ");

            if (separatorIndex < 0)
            {
                return (ipccCodeAndSourceCategory, "");
            }

            string sourceCode = ipccCodeAndSourceCategory.Substring(0, separatorIndex);
            string sourceCategoryActivity = ipccCodeAndSourceCategory.Substring(separatorIndex + 3); // +3 pro " - "

            return (sourceCode, sourceCategoryActivity);
        }

        private void TreeListNodeCellStyleChange(
            object sender,
            DevExpress.XtraTreeList.GetCustomNodeCellStyleEventArgs e
        )
        {
            object tag = e.Node.Tag;
            if (tag is RenveFen.Data.DTO.CarbonX.DataProviderDto dataProviderDto)
            {
                if (e.Node.GetDisplayText(0).StartsWith("Linked"))
                {
                    return;
                }
                if (dataProviderDto.Years.Any(x => x.HasOutOfDateValues) ||
                    dataProviderDto.Years.Any(x => x.HasNullReferenceValues))
                {
                    e.Appearance.BackColor = System.Drawing.Color.Orange;
                }
                else
                {
                    e.Appearance.BackColor = System.Drawing.Color.White;
                }
            }
            else if (tag is RenveFen.Data.DTO.CarbonX.YearDto yearDto)
            {
                if (yearDto.HasOutOfDateValues || yearDto.HasNullReferenceValues)
                {
                    e.Appearance.BackColor = System.Drawing.Color.Orange;
                }
                else
                {
                    e.Appearance.BackColor = System.Drawing.Color.White;
                }
            }
        }

        protected override void Dispose(
            bool disposing
        )
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
