namespace PlaceholderPresentationFramework { class P {} }
