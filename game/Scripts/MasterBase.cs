/*
 * Fills a subclass's properties from a name-to-text map by reflection, parsing int, uint, double
 * and string properties and ignoring other types.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class MasterBase {
	public void Load (Dictionary<string, string> param) {
		foreach (var key in param.Keys) {
			SetField(key, param[key]);
		}
	}
	
	private void SetField (string key, string value) {
		// The key must name an instance property, public or not; an unknown key gives a null pi.
		var pi = this.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		if (pi.PropertyType == typeof(int)) {
			pi.SetValue(this, int.Parse(value), null);
		} else if (pi.PropertyType == typeof(uint)) {
			pi.SetValue(this, uint.Parse(value), null);
		} else if (pi.PropertyType == typeof(string)) {
			pi.SetValue(this, value, null);
		} else if (pi.PropertyType == typeof(double)) {
			pi.SetValue(this, double.Parse(value), null);
		}
	}
	
}
