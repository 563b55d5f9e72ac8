/*
 * Maps one fixed app variant to the strings the UI needs: title scene name, two web addresses,
 * promo video file, app name and app category. Every getter switches on the same private static
 * field, so changing that one value changes every result together. Variants are grouped, and cases
 * share an answer by falling through to one assignment. Nothing here changes state, and a value
 * that no case lists gets the getter's default.
 */
using UnityEngine;

public class ConstantsUIPhase2 
{
	public enum App { Cardtoons=0, Addventure=1, Chef=2, Safari=3, Draw=4, Stamp=5, Christmas=6, Ocean=7, Theater=8 , Doctor=9}
	
	/// <summary>
	/// The single value every getter reads. With Doctor, titleScreenSceneName gives "Title",
	/// appName gives "doctor" and appType gives "words".
	/// </summary>
	private static App app = App.Doctor;

	public static string titleScreenSceneName
	{
		get
		{
			// Stays empty if app holds a value no case lists, which an enum allows through an
			// integer cast (for example (App)12).
			string answer = "";
			switch(app)
			{
			case App.Cardtoons:
			case App.Addventure:
			case App.Chef:
			case App.Christmas:
			case App.Draw:
			case App.Stamp:
			case App.Safari:
				answer = "3_TitleScene";
				break;
			case App.Ocean:
			case App.Theater:
			case App.Doctor:
				answer = "Title";
				break;
				
			}
			return answer;
		}
	}
	
	public static string moreInfoURL
	{
		get
		{
			string URL = "";
			switch(app)
			{
			case App.Cardtoons:
			case App.Addventure:
			case App.Christmas:
			case App.Chef:
			case App.Safari:
			case App.Draw:
			case App.Stamp:
				URL = "http://www.shop.example/counts-toys?keywords=preschool+math+toys";
				break;
			case App.Ocean:
			case App.Theater:
			case App.Doctor:
				URL = "http://www.vendor.example/words-learn-more";
				break;
				
			}
			return URL;
		}
	}
	
	public static string amazonShoppingURL
	{
		get
		{
			string URL = "";
			switch(app)
			{
			case App.Cardtoons:
			case App.Addventure:
			case App.Christmas:
			case App.Chef:
			case App.Safari:
			case App.Draw:
			case App.Stamp:
				URL = "http://www.shop.example/counts-toys?keywords=preschool+math+toys";
				break;
			case App.Ocean:
			case App.Theater:
			case App.Doctor:
				URL = "http://www.vendor.example/buy-words";
				break;
				
			}
			return URL;
		}
	}
	
	public static string promoVideoFile
	{
		get
		{
			string file = "";
			switch(app)
			{
			case App.Cardtoons:
			case App.Addventure:
			case App.Christmas:
			case App.Chef:
			case App.Safari:
			case App.Draw:
			case App.Stamp:
			// All ten enum members give the same file, so the switch only decides between this
			// name and the empty default.
			case App.Ocean:
			case App.Theater:
			case App.Doctor:
				file = "UIPhase2ProductVideo.mov";
				break;
				
			}
			
			return file;
		}
		
	}
	
	/// <summary>
	/// Unlike the getters, this is not switched on app, so it is the same for every variant. It is
	/// public and not readonly, so any code can reassign it at runtime.
	/// </summary>
	public static string emailRegistrationURL = "http://api.vendor.example/production/version2.0/manageapi?f=tig.isUnlocked&u=YOUR_API_KEY&p=";
	
	public static string appName
	{
		get
		{
			// Each member has its own lowercase name; "unknown" is returned only for a value
			// outside the enum.
			string name = "unknown";
			switch(app)
			{
			case App.Cardtoons:
				name = "cardtoons";
				break;
			case App.Addventure:
				name = "addventure";
				break;
			case App.Chef:
				name = "chef";
				break;
			case App.Christmas:
				name = "christmas";
				break;
				
			case App.Doctor:
				name = "doctor";
				break;
			case App.Draw:
				name = "draw";
				break;
			case App.Ocean:
				name = "ocean";
				break;
			case App.Safari:
				name = "safari";
				break;
			case App.Stamp:
				name = "stamp";
				break;
			case App.Theater:
				name = "theater";
				break;
			}
			return name;
		}
	}
	
	public static string appType
	{
		get
		{
			// Three groups: Cardtoons, Addventure and Chef give "counts"; Safari, Draw, Stamp and
			// Christmas give "shapes"; Doctor, Ocean and Theater give "words".
			string type = "unknown";
			switch(app)
			{
			case App.Cardtoons:
			case App.Addventure:
			case App.Chef:
				type = "counts";
				break;
			case App.Safari:
			case App.Draw:
			case App.Stamp:
			case App.Christmas:
				type = "shapes";
				break;
			case App.Doctor:
			case App.Ocean:
			case App.Theater:
				type = "words";
				break;
			}
			return type;
		}
	}
}
