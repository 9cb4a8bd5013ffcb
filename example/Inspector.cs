// Inspector values from the INSPECTOR setting ("Type.field=value;..."), set on every such component of a scene after it is built, before Awake.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

static class Inspector {
	public static Action With(Action build) {
		return () => {
			build();
			string s = Environment.GetEnvironmentVariable("INSPECTOR");
			if (string.IsNullOrEmpty(s)) return;
			foreach (string set in s.Split(';', StringSplitOptions.RemoveEmptyEntries)) {
				string[] kv = set.Split('=', 2);
				int dot = kv[0].LastIndexOf('.');
				string field = kv[0].Substring(dot + 1);
				// the store's flags are set by a purchase only
				if (kv[0].Substring(0, dot) == "MainLoop_Script" && (field == "debug_shop" || field == "unlockDownHill" || field.StartsWith("bought_"))) {
					Console.WriteLine("error: INSPECTOR " + kv[0] + " is the store's, refused");
					continue;
				}
				foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>())
					if (c.GetType().Name == kv[0].Substring(0, dot)) {
						FieldInfo f = c.GetType().GetField(field);
						f.SetValue(c, Convert.ChangeType(kv[1], f.FieldType, CultureInfo.InvariantCulture));
					}
			}
		};
	}
}
