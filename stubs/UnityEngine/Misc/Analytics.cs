// Engine stand-in: Unity Analytics; events are logged.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Cloud.Analytics
{
	public enum SexEnum { M, F, U }

	public static class UnityAnalytics
	{
		/// <summary>
		/// Only logs here; nothing reaches the Analytics service.
		/// </summary>
		public static void CustomEvent(string name, IDictionary<string, object> data) { Debug.Log("Analytics " + name + " " + string.Join(", ", (data ?? new Dictionary<string, object>()).Select(p => p.Key + "=" + p.Value))); }
		public static void SetUserGender(SexEnum gender) { Debug.Log("Analytics gender " + gender); }
		public static void SetUserBirthYear(int year) { Debug.Log("Analytics birth year " + year); }
	}
}
