using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;

public class PhotoTests
{
	// the profile's album button shows the user's photos (the first one shown); the option
	// button's "delete" removes the shown photo from the album, on the server too
	[Fact]
	public void AlbumShowsThePhotosAndDeletesOne()
	{
		using (Harness h = new Harness())
		using (Peer me = new Peer("album1", "pw", "Album"))
		{
			App.logon(h, "album1", "pw");
			Texture2D picture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
			Peer.addPhoto(LGApplication.app().session().key(), picture.EncodeToPNG());
			Peer.addPhoto(LGApplication.app().session().key(), picture.EncodeToPNG());
			LGVProfile profile = App.profile(h, "Album");
			Assert.Equal("2", App.get<Text>(profile, "albumButtonLabel").text);

			profile.onAlbumTouch();
			Assert.True(h.runUntil(() => App.top is LGSUserPhoto && App.view<LGVUserPhotoCell>() != null && LGMUser.lgMe().m_photoList.All(p => p.m_url != null)));
			App.press(LGVNavigationMessage.NavigationMessageType.option1ButtonPress);
			int shown = LGMUser.lgMe().m_photoList[0].m_id;
			LGApplication.app().modalmanager().getModal("LGVPicker4Buttons").GetComponent<LGVPicker4Buttons>().onButton3Touch();
			Assert.True(h.runUntil(() => LGMUser.lgMe().m_photoList.Count == 1 && LGMUser.lgMe().m_photoCount == 1));
			Assert.DoesNotContain(shown, me.proxy("/user/photo/list", "<users user=\"" + me.id + "\" about=\"" + me.id + "\"/>")
				.Descendants("photo").Select(p => (int)p.Attribute("id")));

			// the info of a photo deleted meanwhile (the album script) brings the server's error to whoever waits for it
			string key = LGApplication.app().session().key();
			int gone = Peer.addPhoto(key, picture.EncodeToPNG());
			Peer.get("/tools/adduserpic.php?DelUserpic&images=" + gone + "&key=" + key);
			long error = 0;
			new LGObject().eventSign(LGMUserPhoto.lgPhoto(gone).eventInfoName(), e => error = e.m_error);
			LGApplication.app().storage().userPhotoInfo(gone);
			Assert.True(h.runUntil(() => error > 0));
		}
	}
}
