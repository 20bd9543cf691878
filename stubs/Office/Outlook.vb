' Stands in for the Outlook interop assembly (Microsoft.Office.Interop.Outlook): what the add-in uses to start a mail.
Imports System.Runtime.InteropServices

Namespace Microsoft.Office.Interop.Outlook

    Public Enum OlItemType
        olMailItem = 0
        olAppointmentItem = 1
        olContactItem = 2
        olTaskItem = 3
        olJournalItem = 4
        olNoteItem = 5
        olPostItem = 6
        olDistributionListItem = 7
    End Enum

    <ComImport, Guid("00063001-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface _Application
        Function CreateItem(ItemType As OlItemType) As Object
        Function GetNamespace(Type As String) As [NameSpace]
    End Interface

    <ComImport, Guid("00063001-0000-0000-C000-000000000046"), CoClass(GetType(ApplicationClass))>
    Public Interface Application
        Inherits _Application
    End Interface

    ' Stand-in for Outlook's application object: a mail item's Display writes the mail to the host's output.
    Public Class ApplicationClass
        Implements Application

        Public Overridable Function CreateItem(ItemType As OlItemType) As Object Implements _Application.CreateItem
            ' Outlook creates every item type in OlItemType, but this stub throws for all types
            ' except mail.
            If ItemType <> OlItemType.olMailItem Then Throw New NotImplementedException("Only mail items are available in the Outlook stand-in.")
            Return New MailItemClass()
        End Function

        ''' <summary>
        ''' Type is ignored here, whereas Outlook accepts only "MAPI".
        ''' </summary>
        Public Overridable Function GetNamespace(Type As String) As [NameSpace] Implements _Application.GetNamespace
            Return New NameSpaceClass()
        End Function
    End Class

    Public Class NameSpaceClass
        Implements [NameSpace]

        ''' <summary>
        ''' The body is empty, so no profile is logged on, unlike in Outlook.
        ''' </summary>
        Public Sub Logon(Optional Profile As Object = Nothing, Optional Password As Object = Nothing, Optional ShowDialog As Object = Nothing, Optional NewSession As Object = Nothing) Implements [NameSpace].Logon
        End Sub
    End Class

    Public Class MailItemClass
        Implements MailItem

        ''' <summary>
        ''' To is not tied to the interface as it is in Outlook, so it can only be set through
        ''' MailItemClass.
        ''' </summary>
        Public Property [To] As String
        Public Property Subject As String Implements _MailItem.Subject
        Public Property HTMLBody As String Implements _MailItem.HTMLBody

        Public Sub Display(Optional Modal As Object = Nothing) Implements _MailItem.Display
            Console.Out.WriteLine("Mail: to " & [To])
            Console.Out.WriteLine("Subject: " & Subject)
            Console.Out.WriteLine(HTMLBody)
        End Sub
    End Class

    <ComImport, Guid("00063002-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface [NameSpace]
        Sub Logon(Optional Profile As Object = Nothing, Optional Password As Object = Nothing, Optional ShowDialog As Object = Nothing, Optional NewSession As Object = Nothing)
    End Interface

    <ComImport, Guid("00063034-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsDual)>
    Public Interface _MailItem
        Property Subject As String
        Property HTMLBody As String
        Sub Display(Optional Modal As Object = Nothing)
    End Interface

    <ComImport, Guid("00063034-0000-0000-C000-000000000046")>
    Public Interface MailItem
        Inherits _MailItem
    End Interface

End Namespace
