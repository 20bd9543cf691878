namespace PlaceholderLicence { class P {} }
