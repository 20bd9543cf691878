// Stands in for WPF's PresentationCore assembly identity: the version the add-in references, so the add-in's resolver can hand this assembly over.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]
