namespace PlaceholderAddinExpress { class P {} }
