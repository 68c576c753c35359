namespace SELSALIO.Models
{
	/// <summary>
	/// An error by its code (m_id). The codes are compared with event and reply error codes;
	/// errorNone (0) is success.
	/// </summary>
	public class LGMError : LGMObject
	{
		public static int errorNone = 0;
		public static int errorUnknown = 1;

		// session
		public static int errorSessionEmergency = 11001;
		public static int errorSessionUserLogon = 11002;
		public static int errorSessionConnection = 11003;
		public static int errorSessionVersion = 11004;
		public static int errorSessionWake = 11005;
		public static int errorSessionSleep = 11006;
		public static int errorSessionDisconnect = 11008;

		// user
		public static int errorUserBlock = 12001;
		public static int errorUserKill = 12002;
		public static int errorUserDrop = 12003;

		// state machine
		public static int errorStateMachineTimeout = 13001;

		// game
		public static int errorGameCantBeginGame = 21001;
		public static int errorGameCantBeginRound = 21002;
		public static int errorGameCantVote = 21003;
		public static int errorGameVotingAlreadyActivated = 21004;
		public static int errorGameVotingAlreadyVoted = 21005;
		public static int errorGameVotingNotActivated = 21006;
		public static int errorGameVotingNotInvolved = 21007;
		public static int errorGameVotingIncorrectSubject = 21008;
		public static int errorGameVotingIncorrectSuggestion = 21009;

		public LGMError(int code) : base(code)
		{
		}
	}
}
