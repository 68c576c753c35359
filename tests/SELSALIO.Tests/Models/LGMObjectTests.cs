using SELSALIO.Modules.Session;
using Xunit;

public class LGMObjectTests
{
	// a request is built with id 0 and numbered when it joins a pack; its command must follow
	[Fact]
	public void NewIdReachesTheRequestCommandAndIndex()
	{
		LGSessionRequest r = LGSessionRequest.lgRequest("cmd_ctr", "/session/user/logon");

		r.m_id = 7;

		Assert.Equal(7, r.cmd().attrInt("id"));
		Assert.Equal(7, r.m_index);
	}
}
