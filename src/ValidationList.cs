/*
 * Wraps an Excel range's Validation object to add or remove an in-cell list dropdown. SourceRange,
 * ErrorTitle and ErrorMessage must be set before Add. The finalizer releases the Validation COM
 * wrapper when the object is collected.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace LorraRex
{
    public class ValidationList
    {
        public string SourceRange { get; set; }

        public string ErrorTitle { get; set; }

        public string ErrorMessage { get; set; }

        public Range TargetRange { get; set; }

        public Validation _Validation { get; set; }

        public ValidationList(Range targetRange)
        {
            TargetRange = targetRange;
            // The Validation object is fetched once here, and Add and Delete both act on it.
            _Validation = TargetRange.Validation;
        }

        ~ValidationList()
        {
            if (_Validation != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(_Validation);
        }

        public void Delete()
        {
            _Validation.Delete();
        }

        public void Add()
        {
            // Creates a list rule whose alert style is stop, so entries outside the list are
            // rejected. SourceRange is the list source, for example "=$A$1:$A$5" or "Yes,No". The
            // operator and second formula are left Missing.
            _Validation.Add(XlDVType.xlValidateList, XlDVAlertStyle.xlValidAlertStop, Type.Missing, SourceRange, Type.Missing);

            // These properties are set after Add because the rule must exist before they can be
            // set.
            _Validation.IgnoreBlank = true;
            _Validation.InCellDropdown = true;
            _Validation.ErrorTitle = this.ErrorTitle;
            _Validation.ErrorMessage = this.ErrorMessage;
        }

    }
}
