/*
 * Base for analytics events that are sent as URLs. The constructor fills a UserData record from
 * SocialManager.FBook when it is connected. Otherwise it uses the device identifier with
 * placeholder fields. It also stores the current app version. Subclasses implement BuildURL and
 * use UserData.ToString as the user part of the query string.
 */
using UnityEngine;

public abstract class CustomAnalyticsEvent {
	
	protected UserData userData_;
	protected string appVersion_;
	
	public class UserData {
		public string userID;
		/// <summary>
		/// Placeholders kept when not connected, or when the connected profile lacks the field.
		/// </summary>
		public string firstName = "0";
		public string lastName = "0";
		public string birthDay = "1_1_1970";
		public string gender = "0";
		public string email = "0";
		
		public UserData(string userID) {
			this.userID = userID;		
		}
		
		public override string ToString() {
			// Values are inserted without URL escaping, and the first and last names are joined by
			// an underscore into uname.
			return string.Format("uid={0}&uname={1}_{2}&ubday={3}&ugender={4}&email={5}",
				userID,
				firstName,
				lastName,
				birthDay,
				gender,
				email);
		} 	
	}
	
	public abstract string BuildURL(string baseURL);

	public CustomAnalyticsEvent() {
		userData_ = new UserData(SocialManager.FBook.IsConnected ? SocialManager.FBook.ID : SystemInfo.deviceUniqueIdentifier);
		
		if (SocialManager.FBook.IsConnected) {
			userData_.firstName = SocialManager.FBook.FirstName;
			userData_.lastName = SocialManager.FBook.LastName;
			// A birthday year of 1900 or earlier counts as unknown and keeps the placeholder.
			// Likewise "-" marks a missing gender or email.
			if (SocialManager.FBook.Birthday.Year > 1900){
				userData_.birthDay = SocialManager.FBook.Birthday.ToString("dd_MM_yyyy");
			}
			if (SocialManager.FBook.Gender != "-"){
				userData_.gender = SocialManager.FBook.Gender;
			}
			if (SocialManager.FBook.Email != "-"){
				userData_.email = SocialManager.FBook.Email;
			}
		}
		
		appVersion_ = AppVersion.GetCurrentVersion();
	}
	
	public UserData userData {
		get {
			return userData_;
		}
	}
	
	public string appVersion {
		get {
			return appVersion_;
		}
	}
}
