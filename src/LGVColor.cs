/*
 * Turns "RRGGBB" or "#RRGGBB" hex strings into Unity colors, including the two answer colors.
 */
using UnityEngine;

using System.Globalization;

public class LGVColor {

	public static Color	RightAnswer{
		get {return LGVColor.Parse("#B2FF59");}
	}

	public static Color	WrongAnswer{
		get {return LGVColor.Parse("#FF6E40");}
	}

	/// <summary>
	/// In a 7-character string the first character is skipped without being checked. For example,
	/// "#B2FF59" gives 178/255, 255/255 and 89/255, about (0.70, 1, 0.35). Any other length logs an
	/// error and returns white, and non-hex digits make int.Parse throw.
	/// </summary>
	public static Color Parse(string a) {

		if(a.Length==6) {

			float r= (int.Parse(a.Substring(0,2),NumberStyles.HexNumber))/255.0f;
			float g= (int.Parse(a.Substring(2,2),NumberStyles.HexNumber))/255.0f;
			float b= (int.Parse(a.Substring(4,2),NumberStyles.HexNumber))/255.0f;

			return new Color(r,g,b);
		}
		if(a.Length==7) {

			float r= (int.Parse(a.Substring(1,2),NumberStyles.HexNumber))/255.0f;
			float g= (int.Parse(a.Substring(3,2),NumberStyles.HexNumber))/255.0f;
			float b= (int.Parse(a.Substring(5,2),NumberStyles.HexNumber))/255.0f;

			return new Color(r,g,b);
		}

		Debug.LogError("Color Parse Error! Use #XXXXXX format. Input string = "+a);
		return Color.white;
	}

}
