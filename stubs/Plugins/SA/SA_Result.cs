// Stand-in for the Android Native plugin's (SA) foundation result types: SA_Result, SA_Error.
namespace SA.Foundation.Templates
{
	public class SA_Error
	{
		public int Code { get; private set; }
		public string Message { get; private set; }

		public SA_Error(int code, string message)
		{
			Code = code;
			Message = message;
		}

		public string FullMessage
		{
			get { return Code + "::" + Message; }
		}
	}

	/// <summary>
	/// Succeeded unless it carries an error.
	/// </summary>
	public class SA_Result
	{
		public SA_Error Error { get; private set; }

		public SA_Result()
		{
		}

		public SA_Result(SA_Error error)
		{
			Error = error;
		}

		public bool IsSucceeded
		{
			get { return Error == null; }
		}
	}
}
