namespace PlaceholderOAuth2 { class P {} }
