namespace PlaceholderWebView2 { class P {} }
