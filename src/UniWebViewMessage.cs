/*
 * Parses a scheme-style URL string into a scheme, a path with trailing slashes removed and a
 * dictionary of unescaped query arguments, and also keeps the original text. All parsing happens
 * once in the constructor, and the properties are read-only afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public struct UniWebViewMessage {

	/// <summary>
	/// The raw message. This is the raw URL of the click loaded in web view. e.g. myscheme://path/to/page?arg1=val1&arg2=val2
	/// </summary>
	/// <value>The raw message.</value>
	public string rawMessage { get; private set;}

	/// <summary>
	/// Scheme filter for the message. e.g. "myscheme://path/to/page?arg1=val1&arg2=val2" , the scheme should be "myscheme"
	/// </summary>
	/// <value>The scheme.</value>
	public string scheme { get; private set;}
	
	/// <summary>
	/// The path of the message. e.g. "myscheme://path/to/page?arg1=val1&arg2=val2" , the path should be "path/to/page"
	/// </summary>
	/// <value>The path.</value>
	public string path { get; private set;}

	/// <summary>
	/// The arguments of the message. e.g. "myscheme://path/to/page?arg1=val1&arg2=val2" , would be a two item Dictionary.
	/// </summary>
	/// <value>The arguments.</value>
	public Dictionary<string, string> args { get; private set;}

	/// <summary>
	/// Initializes a new instance of the <see cref="UniWebViewMessage"/> struct.
	/// </summary>
	/// <param name="rawMessage">Raw message.</param>
	public UniWebViewMessage(string rawMessage) : this() {
		this.rawMessage = rawMessage;
		var components = rawMessage.Split(new string[] {"://"}, 2, System.StringSplitOptions.None);
		if (components.Length >= 2) {
				scheme = components[0];

				string rest = string.Empty;
				for (int i = 1; i < components.Length; i++ ) {
					rest += components[i];
					}

				var subComponents = rest.Split(new char[] {'?'}, 2);
				// Trailing slashes are removed, so path/to/page/ becomes path/to/page; args is
				// created even when there is no query.
				path = subComponents[0].TrimEnd('/');
				args = new Dictionary<string, string>();
				if (subComponents.Length > 1) {
					foreach (var argsString in subComponents[1].Split('&')) {
						var argsKeyValue = argsString.Split(new char[] {'='}, 2);
						// Pairs without an = are dropped, a repeated key keeps its last value, and
						// only values are URL-unescaped, not keys.
						if (argsKeyValue.Length>1) {
							args[argsKeyValue[0]] = WWW.UnEscapeURL(argsKeyValue[1]);
							}
						}        			
					}
				}
			else {
				Debug.LogError("Bad url scheme. Can not be parsed to UniWebViewMessage: "+rawMessage);
				}
	}
}
