' Stands in for the Excel interop assembly (Microsoft.Office.Interop.Excel): the enums the add-in uses, with Excel's values.
Namespace Microsoft.Office.Interop.Excel

    Public Enum XlAutoFillType
        xlFillDefault = 0
        xlFillCopy = 1
        xlFillSeries = 2
        xlFillFormats = 3
        xlFillValues = 4
    End Enum

    Public Enum XlAutoFilterOperator
        xlAnd = 1
        xlBottom10Items = 4
        xlBottom10Percent = 6
        xlOr = 2
        xlTop10Items = 3
        xlTop10Percent = 5
        xlFilterValues = 7
    End Enum

    Public Enum XlCalculation
        xlCalculationAutomatic = -4105
        xlCalculationManual = -4135
        xlCalculationSemiautomatic = 2
    End Enum

    Public Enum XlCellType
        xlCellTypeAllFormatConditions = -4172
        xlCellTypeAllValidation = -4174
        xlCellTypeBlanks = 4
        xlCellTypeComments = -4144
        xlCellTypeConstants = 2
        xlCellTypeFormulas = -4123
        xlCellTypeLastCell = 11
        xlCellTypeSameFormatConditions = -4173
        xlCellTypeSameValidation = -4175
        xlCellTypeVisible = 12
    End Enum

    Public Enum XlColorIndex
        xlColorIndexAutomatic = -4105
        xlColorIndexNone = -4142
    End Enum

    Public Enum XlCutCopyMode
        xlCopy = 1
        xlCut = 2
    End Enum

    Public Enum XlDVAlertStyle
        xlValidAlertStop = 1
        xlValidAlertWarning = 2
        xlValidAlertInformation = 3
    End Enum

    Public Enum XlDVType
        xlValidateInputOnly = 0
        xlValidateWholeNumber = 1
        xlValidateDecimal = 2
        xlValidateList = 3
        xlValidateDate = 4
        xlValidateTime = 5
        xlValidateTextLength = 6
        xlValidateCustom = 7
    End Enum

    Public Enum XlDeleteShiftDirection
        xlShiftToLeft = -4159
        xlShiftUp = -4162
    End Enum

    Public Enum XlDirection
        xlDown = -4121
        xlToLeft = -4159
        xlToRight = -4161
        xlUp = -4162
    End Enum

    Public Enum XlEnableSelection
        xlNoRestrictions = 0
        xlNoSelection = -4142
        xlUnlockedCells = 1
    End Enum

    ''' <summary>
    ''' Only three of Excel's file formats are defined here, while Excel's XlFileFormat has many
    ''' more; any other value still casts to this enum but has no name.
    ''' </summary>
    Public Enum XlFileFormat
        xlCSV = 6
        xlOpenXMLWorkbook = 51
        xlOpenXMLWorkbookMacroEnabled = 52
    End Enum

    Public Enum XlFindLookIn
        xlComments = -4144
        xlFormulas = -4123
        xlValues = -4163
    End Enum

    ''' <summary>
    ''' Excel's XlFormatConditionType has many more types than these two, such as color scales and
    ''' data bars, which this stub leaves out.
    ''' </summary>
    Public Enum XlFormatConditionType
        xlCellValue = 1
        xlExpression = 2
    End Enum

    Public Enum XlHAlign
        xlHAlignCenter = -4108
        xlHAlignCenterAcrossSelection = 7
        xlHAlignDistributed = -4117
        xlHAlignFill = 5
        xlHAlignGeneral = 1
        xlHAlignJustify = -4130
        xlHAlignLeft = -4131
        xlHAlignRight = -4152
    End Enum

    Public Enum XlInsertFormatOrigin
        xlFormatFromLeftOrAbove = 0
        xlFormatFromRightOrBelow = 1
    End Enum

    Public Enum XlInsertShiftDirection
        xlShiftDown = -4121
        xlShiftToRight = -4161
    End Enum

    Public Enum XlLookAt
        xlPart = 2
        xlWhole = 1
    End Enum

    Public Enum XlMousePointer
        xlDefault = -4143
        xlIBeam = 3
        xlNorthwestArrow = 1
        xlWait = 2
    End Enum

    Public Enum XlPasteSpecialOperation
        xlPasteSpecialOperationAdd = 2
        xlPasteSpecialOperationDivide = 5
        xlPasteSpecialOperationMultiply = 4
        xlPasteSpecialOperationNone = -4142
        xlPasteSpecialOperationSubtract = 3
    End Enum

    ''' <summary>
    ''' Only four of Excel's paste types are defined; Excel's XlPasteType also has others, such as
    ''' column widths and comments.
    ''' </summary>
    Public Enum XlPasteType
        xlPasteAll = -4104
        xlPasteFormats = -4122
        xlPasteValues = -4163
        xlPasteFormulas = -4123
    End Enum

    Public Enum XlReferenceStyle
        xlA1 = 1
        xlR1C1 = -4150
    End Enum

    Public Enum XlSaveAsAccessMode
        xlExclusive = 3
        xlNoChange = 1
        xlShared = 2
    End Enum

    Public Enum XlSearchDirection
        xlNext = 1
        xlPrevious = 2
    End Enum

    Public Enum XlSearchOrder
        xlByColumns = 2
        xlByRows = 1
    End Enum

    Public Enum XlSheetVisibility
        xlSheetHidden = 0
        xlSheetVeryHidden = 2
        xlSheetVisible = -1
    End Enum

    Public Enum XlSortDataOption
        xlSortNormal = 0
        xlSortTextAsNumbers = 1
    End Enum

    Public Enum XlSortMethod
        xlPinYin = 1
        xlStroke = 2
    End Enum

    Public Enum XlSortOn
        xlSortOnValues = 0
        xlSortOnCellColor = 1
        xlSortOnFontColor = 2
        xlSortOnIcon = 3
    End Enum

    Public Enum XlSortOrder
        xlAscending = 1
        xlDescending = 2
    End Enum

    Public Enum XlSortOrientation
        xlSortColumns = 1
        xlSortRows = 2
    End Enum

    Public Enum XlYesNoGuess
        xlGuess = 0
        xlNo = 2
        xlYes = 1
    End Enum

End Namespace
