/*
 * Maps a project key or an application name to per-build settings: package names, numeric project
 * ids, version strings and codes, bundle identifiers, display names, icons, UI theme names, social
 * and Google Play service keys, analytics ids and supported game ids. Every member is static and
 * keeps no state, so calls can come in any order. The ...ByProject methods match an exact key
 * through a switch. The account, key and analytics methods test the name with Contains in a fixed
 * order and return the first hit. gameId turns a game handle into a numeric id, and
 * isGameSupported checks that id against the application name.
 */
using System;

namespace SELSALIO
{
  /// <summary>
  /// Unknown inputs fall back to an empty string, except in the two version methods, which fall
  /// back to "100" and 100.
  /// </summary>
  public class LGConfig
  {
		public LGConfig() { }

		/// <summary>
		/// Returns the same fully qualified type name for every input; name is never read, so null
		/// is accepted.
		/// </summary>
		public static string application(string name)
		{ return "SELSALIO.Modules.LGApplication"; }

		/// <summary>
		/// Exact, case-sensitive switch on the project key. "test" shares the durak package name,
		/// and any other key, including null, takes the default branch and yields an empty string.
		/// </summary>
		public static string projectNameByProject(string proj)
		{
			switch (proj)
			{
				case "test": return "durak";
				case "web": return "lg";
				case "durak": return "durak_and";
				case "nardi": return "nardi_and";
				case "bogatyrs": return "bogatyrs_and";
				case "bura": return "bura_and";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// Returns the id as a string, and "test" and "durak" share "51". Traced through
		/// projectThemeByProject, 51, 47 and 117 give the android theme, while 113 and 70 fall
		/// outside every tested range and give an empty string.
		/// </summary>
		public static string projectIdByProject(string proj)
		{
      switch (proj)
      {
				case "test": return "51";
				case "web": return "113";
				case "durak": return "51";
				case "nardi": return "47";
				case "bogatyrs": return "70";
				case "bura": return "117";
				default: return string.Empty;
      }
    }

		/// <summary>
		/// An unknown key returns "100" rather than an empty string, matching the default of
		/// versionCodeByProject.
		/// </summary>
		public static string versionByProject(string proj)
		{
			switch (proj)
			{
				case "test": return "1.00";
				case "web": return "1.00";
				case "durak": return "3.03";
				case "nardi": return "3.03";
				case "bura": return "3.03";
				case "bogatyrs": return "1.10";
				default: return "100";
			}
		}

		/// <summary>
		/// Integer build code paired with versionByProject; for the game projects the pairs are
		/// "3.03" with 3030 and "1.10" with 1100, and an unknown key returns 100.
		/// </summary>
		public static int versionCodeByProject(string proj)
		{
			switch (proj)
			{
				case "test": return 102;
				case "web": return 100;
				case "durak": return 3030;
				case "nardi": return 3030;
				case "bura": return 3030;
				case "bogatyrs": return 1100;
				default:
					return 100;
			}
		}

		/// <summary>
		/// The test and web keys return the same bundle identifier, so builds for those two keys
		/// share one identity.
		/// </summary>
		public static string bundleIdByProject(string proj)
		{
			switch (proj)
			{
				case "test": return "org.dalroto.unitytest";
				case "web": return "org.dalroto.unitytest";
				case "durak": return "ru.galvira.durak";
				case "nardi": return "ru.galvira.lg.unity";
				case "bura": return "ru.galvira.bura";
				case "bogatyrs": return "ru.galvira.bogatyrs";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// Unknown keys give an empty string, as in the other name tables.
		/// </summary>
		public static string displayNameByProject(string proj)
		{
			switch (proj)
			{
				case "test": return "Пустышка";
				case "web": return "Galvira";
				case "durak": return "Дурак";
				case "nardi": return "Нарды";
				case "bura": return "Буркозел";
				case "bogatyrs": return "Три богатыря";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// The returned asset names do not follow one pattern, so callers must use them exactly as
		/// returned; test, web and unknown keys all give an empty string.
		/// </summary>
		public static string iconNameByProject(string proj)
		{
			switch (proj)
			{
				case "test": return string.Empty;
				case "web": return string.Empty;
				case "durak": return "durak_icon7_512";
				case "nardi": return "nardi_icon7_1024";
				case "bura": return "bura_icon7_1024";
				case "bogatyrs": return "icon_slots_bogatyrs";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// Maps a numeric project id to a theme name by testing ids and ranges in order and
		/// returning on the first hit. Example: 60 lies in 54–69 and gives the fb theme, 16 lies in
		/// 14–16 and gives the ios theme, and 53 matches nothing and gives an empty string.
		/// </summary>
		public static string projectThemeByProject(int pid)
		{
      if (pid == 4 || (pid >= 54 && pid <= 69))
				return "ui_theme_project_fb";
    	if (pid == 17)
				return "ui_theme_project_vk";
			if (pid == 19)
				return "ui_theme_project_mailru";
    	if (pid == 20)
				return "ui_theme_project_ok";
    	if (pid == 32)
				return "ui_theme_project_tw";
    	if (pid == 48 || pid == 52)
				return "ui_theme_project_win";
			if (pid == 26 || pid == 50)
				return "ui_theme_project_mac";
			if (pid == 12 || pid == 47 || pid == 51 || pid == 89 || pid == 117)
				return "ui_theme_project_android";
    	// && binds tighter than ||, so the first clause reads as (pid >= 14 && pid <= 16) even
    	// without parentheses.
    	if (pid >= 14 && pid <= 16 || pid == 18 || pid == 24 || pid == 25 || pid == 31 || (pid >= 34 && pid <= 42) || pid == 46)
				return "ui_theme_project_ios";
			return string.Empty;
    }

#region Social accounts

		/// <summary>
		/// Substring tests run in a fixed order and the first hit wins, so order decides names that
		/// contain two words. "club" is tested before "lg", and "lg" before any game word, so a
		/// name such as "lg_durak" yields the portal id. Contains is called on name, so a null name
		/// throws NullReferenceException.
		/// </summary>
		public static string fbID(string name)
		{
      // A name containing "test" or "web" gets the test id before any game word is considered.
      if (name.Contains("test"))
				return "FB_APP_ID_TEST";
			if (name.Contains("web"))
				return "FB_APP_ID_TEST";
			if (name.Contains("club"))
	    	return "FB_APP_ID_CLUB";
			if (name.Contains("lg"))
	    	return "FB_APP_ID_PORTAL";
			if (name.Contains("cards"))
	    	return "FB_APP_ID_CARDS";
			if (name.Contains("bridge"))
	    	return "FB_APP_ID_BRIDGE";
			if (name.Contains("bura"))
	    	return "FB_APP_ID_BURA";
			if (name.Contains("debertz"))
	    	return "FB_APP_ID_DEBERTZ";
			if (name.Contains("devatka"))
	    	return "FB_APP_ID_DEVATKA";
			if (name.Contains("domino"))
	    	return "FB_APP_ID_DOMINO";
			if (name.Contains("durak"))
	    	return "FB_APP_ID_DURAK";
			if (name.Contains("joker"))
	    	return "FB_APP_ID_JOKER";
			if (name.Contains("nardi"))
	    	return "FB_APP_ID_NARDI";
			if (name.Contains("poker"))
				return "FB_APP_ID_POKER";
			if (name.Contains("pref"))
				return "FB_APP_ID_PREF";
			if (name.Contains("shahmati"))
	    	return "FB_APP_ID_SHAHMATI";
			if (name.Contains("shashki"))
	    	return "FB_APP_ID_SHASHKI";
			if (name.Contains("tysacha"))
	    	return "FB_APP_ID_TYSACHA";
			if (name.Contains("bogatyrs"))
	    	return "FB_APP_ID_BOGATYRS";
			return string.Empty;
    }

		/// <summary>
		/// Reduces a name to the project key it contains, testing test, web, durak, nardi, bura and
		/// bogatyrs in that order. For example, "durak_and" gives "durak", which is a valid key for
		/// the ...ByProject methods.
		/// </summary>
		public static string fbName(string name)
		{
      if (name.Contains("test"))
				return "test";
			if (name.Contains("web"))
				return "web";
			if (name.Contains("durak"))
	    	return "durak";
			if (name.Contains("nardi")) 
	    	return "nardi";
			if (name.Contains("bura"))	
				return "bura";
			if (name.Contains("bogatyrs"))	
	    	return "bogatyrs";
			return string.Empty;
    }

		/// <summary>
		/// Uses the same word order as fbID, so a given name resolves to the same game word in both
		/// tables.
		/// </summary>
		public static string vkID(string name)
		{
      if (name.Contains("test"))
	    	return "VK_APP_ID_TEST";
			if (name.Contains("web"))
	    	return "VK_APP_ID_TEST";
			if (name.Contains("club"))
	    	return "VK_APP_ID_CLUB";
			if (name.Contains("lg"))
	    	return "VK_APP_ID_PORTAL";
			if (name.Contains("cards"))
	    	return "VK_APP_ID_CARDS";
	    if (name.Contains("bridge"))
	    	return "VK_APP_ID_BRIDGE";
	    if (name.Contains("bura"))
	    	return "VK_APP_ID_BURA";
	    if (name.Contains("debertz"))
	    	return "VK_APP_ID_DEBERTZ";
	    if (name.Contains("devatka"))
	    	return "VK_APP_ID_DEVATKA";
	    if (name.Contains("domino")) 
	    	return "VK_APP_ID_DOMINO";
	    if (name.Contains("durak")) 
	    	return "VK_APP_ID_DURAK";
	    if (name.Contains("joker")) 
	    	return "VK_APP_ID_JOKER";
	    if (name.Contains("nardi")) 
	    	return "VK_APP_ID_NARDI";
	    if (name.Contains("poker")) 
	    	return "VK_APP_ID_POKER";
	    if (name.Contains("pref")) 
	    	return "VK_APP_ID_PREF";
	    if (name.Contains("shahmati")) 
	    	return "VK_APP_ID_SHAHMATI";
	    if (name.Contains("shashki")) 
	    	return "VK_APP_ID_SHASHKI";
	    if (name.Contains("tysacha")) 
	    	return "VK_APP_ID_TYSACHA";
	    if (name.Contains("bogatyrs"))
	    	return "VK_APP_ID_BOGATYRS";
			return string.Empty;
		}

		/// <summary>
		/// Has no test or web entries, so those names fall through to an empty string unless they
		/// also contain a later word. A name containing "bogatyrs" also returns an empty string,
		/// the same as an unknown name.
		/// </summary>
		public static string okID(string name)
		{
      if (name.Contains("club"))
	    	return "OK_APP_ID_CLUB";
	    if (name.Contains("lg"))
	    	return "OK_APP_ID_PORTAL";
	    if (name.Contains("cards"))
	    	return "OK_APP_ID_CARDS";
	    if (name.Contains("bridge"))
	    	return "OK_APP_ID_BRIDGE";
	    if (name.Contains("bura"))
	    	return "OK_APP_ID_BURA";
	    if (name.Contains("debertz"))
	    	return "OK_APP_ID_DEBERTZ";
	    if (name.Contains("devatka"))
	    	return "OK_APP_ID_DEVATKA";
	    if (name.Contains("domino")) 
	    	return "OK_APP_ID_DOMINO";
	    if (name.Contains("durak")) 
	    	return "OK_APP_ID_DURAK";
	    if (name.Contains("joker")) 
	    	return "OK_APP_ID_JOKER";
	    if (name.Contains("nardi")) 
	    	return "OK_APP_ID_NARDI";
	    if (name.Contains("poker")) 
	    	return "OK_APP_ID_POKER";
	    if (name.Contains("pref")) 
	    	return "OK_APP_ID_PREF";
	    if (name.Contains("shahmati")) 
	    	return "OK_APP_ID_SHAHMATI";
	    if (name.Contains("shashki")) 
	    	return "OK_APP_ID_SHASHKI";
	    if (name.Contains("tysacha")) 
	    	return "OK_APP_ID_TYSACHA";
	    if (name.Contains("bogatyrs"))
	    	return string.Empty;
			return string.Empty;
		}

		/// <summary>
		/// Matches okID entry for entry and in the same order, so a given name resolves to the id
		/// and the key of the same game.
		/// </summary>
		public static string okKey(string name)
		{
      if (name.Contains("club"))
				return "OK_APP_KEY_CLUB";
	    if (name.Contains("lg"))
				return "OK_APP_KEY_PORTAL";
	    if (name.Contains("cards"))
				return "OK_APP_KEY_CARDS";
	    if (name.Contains("bridge"))
				return "OK_APP_KEY_BRIDGE";
	    if (name.Contains("bura"))
				return "OK_APP_KEY_BURA";
	    if (name.Contains("debertz"))
				return "OK_APP_KEY_DEBERTZ";
	    if (name.Contains("devatka"))
				return "OK_APP_KEY_DEVATKA";
	    if (name.Contains("domino")) 
				return "OK_APP_KEY_DOMINO";
	    if (name.Contains("durak")) 
				return "OK_APP_KEY_DURAK";
	    if (name.Contains("joker")) 
				return "OK_APP_KEY_JOKER";
	    if (name.Contains("nardi")) 
				return "OK_APP_KEY_NARDI";
	    if (name.Contains("poker")) 
				return "OK_APP_KEY_POKER";
	    if (name.Contains("pref")) 
				return "OK_APP_KEY_PREF";
	    if (name.Contains("shahmati")) 
				return "OK_APP_KEY_SHAHMATI";
	    if (name.Contains("shashki")) 
				return "OK_APP_KEY_SHASHKI";
	    if (name.Contains("tysacha")) 
				return "OK_APP_KEY_TYSACHA";
	    if (name.Contains("bogatyrs"))
				return string.Empty;
			return string.Empty;
    }

		/// <summary>
		/// Covers only test, web and the four game projects; other names, including portal or club
		/// names, give an empty string.
		/// </summary>
		public static string gpgsID(string name)
		{
			if (name.Contains("test"))
				return "GPGS_APP_ID_TEST";
			if (name.Contains("web"))
				return "GPGS_APP_ID_TEST";
			if (name.Contains("durak"))
				return "GPGS_APP_ID_DURAK";
			if (name.Contains("nardi"))
				return "GPGS_APP_ID_NARDI";
			if (name.Contains("bura"))
				return "GPGS_APP_ID_BURA";
			if (name.Contains("bogatyrs"))
				return "GPGS_APP_ID_BOGATYRS";
			return string.Empty;
		}

		/// <summary>
		/// Returns a text fragment of five XML string elements, one per line, each ending in CRLF,
		/// that map resource names to achievement id strings. The test and web fragments use
		/// generic resource names. The game fragments name the 3, 10, 50, 100 and 500 victory
		/// steps, and unknown names give an empty string.
		/// </summary>
		public static string gpgsAchievements(string name)
		{
      if (name.Contains("test"))
			return
"  <string name=\"achievement_myachievement1\">ACHIEVEMENT_ID_TEST_1</string>\r\n" +
"  <string name=\"achievement_myachievement2\">ACHIEVEMENT_ID_TEST_2</string>\r\n" +
"  <string name=\"achievement_myachievement3\">ACHIEVEMENT_ID_TEST_3</string>\r\n" +
"  <string name=\"achievement_myachievement4\">ACHIEVEMENT_ID_TEST_4</string>\r\n" +
"  <string name=\"achievement_myachievement5\">ACHIEVEMENT_ID_TEST_5</string>\r\n";
			if (name.Contains("web"))
			return
"  <string name=\"achievement_myachievement1\">ACHIEVEMENT_ID_TEST_1</string>\r\n" +
"  <string name=\"achievement_myachievement2\">ACHIEVEMENT_ID_TEST_2</string>\r\n" +
"  <string name=\"achievement_myachievement3\">ACHIEVEMENT_ID_TEST_3</string>\r\n" +
"  <string name=\"achievement_myachievement4\">ACHIEVEMENT_ID_TEST_4</string>\r\n" +
"  <string name=\"achievement_myachievement5\">ACHIEVEMENT_ID_TEST_5</string>\r\n";
			if (name.Contains("durak"))
			return
"  <string name=\"achievement_first_3_victories\">ACHIEVEMENT_ID_DURAK_1</string>\r\n" +
"  <string name=\"achievement_first_10_victories\">ACHIEVEMENT_ID_DURAK_2</string>\r\n" +
"  <string name=\"achievement_first_50_victories\">ACHIEVEMENT_ID_DURAK_3</string>\r\n" +
"  <string name=\"achievement_first_100_victories\">ACHIEVEMENT_ID_DURAK_4</string>\r\n" +
"  <string name=\"achievement_first_500_victories\">ACHIEVEMENT_ID_DURAK_5</string>\r\n";
			if (name.Contains("nardi"))
			return
"  <string name=\"achievement_first_3_victories\">ACHIEVEMENT_ID_NARDI_1</string>\r\n" +
"  <string name=\"achievement_first_10_victories\">ACHIEVEMENT_ID_NARDI_2</string>\r\n" +
"  <string name=\"achievement_first_50_victories\">ACHIEVEMENT_ID_NARDI_3</string>\r\n" +
"  <string name=\"achievement_first_100_victories\">ACHIEVEMENT_ID_NARDI_4</string>\r\n" +
"  <string name=\"achievement_first_500_victories\">ACHIEVEMENT_ID_NARDI_5</string>\r\n";
			if (name.Contains("bura"))
			return
"  <string name=\"achievement_first_3_victories\">ACHIEVEMENT_ID_BURA_1</string>\r\n" +
"  <string name=\"achievement_first_10_victories\">ACHIEVEMENT_ID_BURA_2</string>\r\n" +
"  <string name=\"achievement_first_50_victories\">ACHIEVEMENT_ID_BURA_3</string>\r\n" +
"  <string name=\"achievement_first_100_victories\">ACHIEVEMENT_ID_BURA_4</string>\r\n" +
"  <string name=\"achievement_first_500_victories\">ACHIEVEMENT_ID_BURA_5</string>\r\n";
			if (name.Contains("bogatyrs"))
			return
"  <string name=\"achievement_first_3_victories\">ACHIEVEMENT_ID_BOGATYRS_1</string>\r\n" +
"  <string name=\"achievement_first_10_victories\">ACHIEVEMENT_ID_BOGATYRS_2</string>\r\n" +
"  <string name=\"achievement_first_50_victories\">ACHIEVEMENT_ID_BOGATYRS_3</string>\r\n" +
"  <string name=\"achievement_first_100_victories\">ACHIEVEMENT_ID_BOGATYRS_4</string>\r\n" +
"  <string name=\"achievement_first_500_victories\">ACHIEVEMENT_ID_BOGATYRS_5</string>\r\n";
				return string.Empty;
		}

#endregion

		/// <summary>
		/// Here bogatyrs is tested before bura, unlike the social tables; neither word contains the
		/// other, so the order only matters for a name that holds both.
		/// </summary>
		public static string inaAppPurchasingKey(string name)
		{
			if (name.Contains("test"))
				return
"GOOGLE_PLAY_LICENSE_KEY_TEST";
			if (name.Contains("web"))
				return
"GOOGLE_PLAY_LICENSE_KEY_TEST";
			if (name.Contains("durak"))
				return
"GOOGLE_PLAY_LICENSE_KEY_DURAK";
			if (name.Contains("nardi"))
				return
"GOOGLE_PLAY_LICENSE_KEY_NARDI";
			if (name.Contains("bogatyrs"))
				return
"GOOGLE_PLAY_LICENSE_KEY_BOGATYRS";
			if (name.Contains("bura"))
				return
"GOOGLE_PLAY_LICENSE_KEY_BURA";
			return string.Empty;
		}

#region GA Keys

		/// <summary>
		/// test and web share one tracking id in all three platform methods.
		/// </summary>
		public static string gaTrackKeyAndroid(string name)
		{
      if (name.Contains("test"))
				return "GA_TRACKING_ID_TEST";
			if (name.Contains("web"))
				return "GA_TRACKING_ID_TEST";
			if (name.Contains("durak"))
	    	return "GA_TRACKING_ID_DURAK_ANDROID";
			if (name.Contains("nardi"))
				return "GA_TRACKING_ID_NARDI_ANDROID";
			if (name.Contains("bogatyrs"))
    		return "GA_TRACKING_ID_BOGATYRS_ANDROID";
			if (name.Contains("bura"))
    		return "GA_TRACKING_ID_BURA_ANDROID";
			return string.Empty;
		}

		/// <summary>
		/// Uses the same order as the android method, with IOS ids for the game projects.
		/// </summary>
		public static string gaTrackKeyIOS(string name)
		{
      if (name.Contains("test"))
				return "GA_TRACKING_ID_TEST";
			if (name.Contains("web"))
				return "GA_TRACKING_ID_TEST";
			if (name.Contains("durak"))
	    	return "GA_TRACKING_ID_DURAK_IOS";
			if (name.Contains("nardi"))
				return "GA_TRACKING_ID_NARDI_IOS";
			if (name.Contains("bogatyrs"))
    		return "GA_TRACKING_ID_BOGATYRS_IOS";
			if (name.Contains("bura"))
    		return "GA_TRACKING_ID_BURA_IOS";
			return string.Empty;
		}

		/// <summary>
		/// Returns the same string as gaTrackKeyAndroid for every input.
		/// </summary>
		public static string gaTrackKeyOther(string name)
		{
      if (name.Contains("test"))
				return "GA_TRACKING_ID_TEST";
			if (name.Contains("web"))
				return "GA_TRACKING_ID_TEST";
			if (name.Contains("durak"))
	    	return "GA_TRACKING_ID_DURAK_ANDROID";
			if (name.Contains("nardi"))
				return "GA_TRACKING_ID_NARDI_ANDROID";
			if (name.Contains("bogatyrs"))
    		return "GA_TRACKING_ID_BOGATYRS_ANDROID";
			if (name.Contains("bura")) 
    		return "GA_TRACKING_ID_BURA_ANDROID";
			return string.Empty;
		}

#endregion

#region Slots

		/// <summary>
		/// Compares the handle exactly and case-sensitively. Null, empty and unknown handles return
		/// 0, which isGameSupported rejects through its gid &lt; 1 test. Example: "durak2_teams_p"
		/// gives 107, while "Durak2_teams_p" gives 0.
		/// </summary>
		public static int gameId(string handle)
		{
			if (handle == null)
				return 0;
			if (handle.Length == 0)
				return 0;
			if (handle == "bridge")
        return 80;
			if (handle == "bura")
        return 104;
			if (handle == "bkozel2")
        return 103;
			if (handle == "debertz")
        return 1;
			if (handle == "devatka")
        return 3;
			if (handle == "domino_kozel")
        return 19;
			if (handle == "domino_osel")
        return 22;
			if (handle == "durak2_podkidnoy")
        return 98;
			if (handle == "durak2_teams")
        return 97;
			if (handle == "durak2_perevodnoy")
        return 99;
			if (handle == "durak2_teams_p")
        return 107;
			if (handle == "durak2_dozavala")
        return 100;
			if (handle == "joker")
        return 16;
			if (handle == "nardid")
        return 7;
			if (handle == "nardik")
        return 6;
			if (handle == "pokers_texas")
        return 67;
			if (handle == "preference")
        return 5;
			if (handle == "thousand")
        return 4;
			if (handle == "shashki")
        return 8;
			if (handle == "shahmati")
        return 9;
			if (handle == "poddavki")
        return 13;
			if (handle == "ugolki")
        return 39;
			if (handle == "slots_bogatyrs")
        return 118;
			if (handle == "slots_gnomes")
        return 114;
			return 0;
		}

		/// <summary>
		/// Takes a gid as returned by gameId and tests the application name with Contains through
		/// an else-if chain, so only the id list of the first matching word is consulted. "bura"
		/// comes before "cards", and "lg" or "club" come only after durak and joker. Example: 99
		/// with "durak_and" enters the durak branch and returns true. 99 with "nardi_and" enters
		/// the nardi branch, finds no match and returns false.
		/// </summary>
		public static bool isGameSupported(int gid, string appname)
		{
			// Rejects 0, the value gameId returns for null, empty or unknown handles, before
			// appname is read, so a null appname does not throw on this path.
			if (gid < 1)
				return false;

      // Each branch returns true only for its listed ids; otherwise control drops to the final
      // false without trying any later branch.
      if (appname.Contains("bridge"))
      {
				if (gid == 80)
          return true;
			}
      else if (appname.Contains("bura"))
      {
				if (gid == 104)
          return true;
        if (gid == 103)
          return true;
      }
      else if (appname.Contains("cards"))
      {
				// Card list: every id gameId can return except 19, 22, 6, 7, 8, 9, 13, 39 and the
				// slot ids 118 and 114.
				if (gid == 80)
          return true;
        if (gid == 104)
          return true;
        if (gid == 103)
          return true;
        if (gid == 1)
          return true;
        if (gid == 3)
          return true;
        if (gid == 98)
          return true;
        if (gid == 97)
          return true;
        if (gid == 99)
          return true;
        if (gid == 107)
          return true;
        if (gid == 100)
          return true;
        if (gid == 16)
          return true;
        if (gid == 67)
          return true;
        if (gid == 5)
          return true;
        if (gid == 4)
          return true;
			}
      else if (appname.Contains("debertz"))
      {
				if (gid == 1)
          return true;
			}
      else if (appname.Contains("devatka"))
      {
				if (gid == 3)
          return true;
			}
      else if (appname.Contains("domino"))
      {
				if (gid == 19)
          return true;
        if (gid == 22)
          return true;
			}
      else if (appname.Contains("durak"))
      {
				if (gid == 98)
          return true;
        if (gid == 97)
          return true;
        if (gid == 99)
          return true;
        if (gid == 107)
          return true;
        if (gid == 100)
          return true;
			}
      else if (appname.Contains("joker"))
      {
				if (gid == 16)
          return true;
			}
      else if (appname.Contains("lg") || appname.Contains("club"))
      {
        // Portal list: every id gameId can return except the slot ids 118 and 114.
        if (gid == 80)
          return true;
        if (gid == 104)
          return true;
        if (gid == 103)
          return true;
        if (gid == 1)
          return true;
        if (gid == 3)
          return true;
        if (gid == 19)
          return true;
        if (gid == 22)
          return true;
        if (gid == 98)
          return true;
        if (gid == 97)
          return true;
        if (gid == 99)
          return true;
        if (gid == 107)
          return true;
        if (gid == 100)
          return true;
        if (gid == 16)
          return true;
        if (gid == 67)
          return true;
        if (gid == 5)
          return true;
        if (gid == 4)
          return true;
        if (gid == 6)
          return true;
        if (gid == 7)
          return true;
        if (gid == 9)
          return true;
        if (gid == 8)
          return true;
        if (gid == 13)
          return true;
        if (gid == 39)
          return true;
			}
      else if (appname.Contains("nardi"))
      {
				if (gid == 6)
          return true;
        if (gid == 7)
          return true;
			}
      else if (appname.Contains("poker"))
      {
				if (gid == 67)
          return true;
			}
      else if (appname.Contains("pref"))
      {
				if (gid == 5)
          return true;
			}
      else if (appname.Contains("shahmati"))
      {
				if (gid == 9)
          return true;
			}
      else if (appname.Contains("shashki"))
      {
				// Accepts 8, 13 and 39, the ids gameId gives for "shashki", "poddavki" and
				// "ugolki".
				if (gid == 8)
          return true;
        if (gid == 13)
          return true;
        if (gid == 39)
          return true;
			}
      else if (appname.Contains("tysacha"))
      {
				if (gid == 4)
          return true;
			}

			// Reached when gid is positive but not in the matched branch's list, or when appname
			// contains none of the tested words. No branch lists 118 or 114, so slot ids always
			// end here.
			return false;
		}

#endregion
	}
}
