/*
 * Shows an award's icon. It reads the icon from a local file cache keyed by award id, and on a
 * miss downloads it from the award's URL and saves it to that cache.
 */
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;

using SELSALIO.Models;


using UnityEngine;

public class LGVAwardIcon : LGVImage {

	protected LGMAward m_award;

	private LGImage m_pendingIma;

	protected LGVAwardIcon() {
	}

	public void awardDownloadfromHttp(LGMAward award) {
		m_award=award;
		m_pendingIma=null;

		string url=award.m_icon;

		if (url==null || url.Length<1) {
			setImage(null);
			return;
		}

		showIndicator();
		LGFileImage imgF=new LGFileImage();
		if (imgF.load("awards/award_"+award.m_id+".png")) {

			setImage(imgF.contentImage());
		} else {

			LGImage ima=new LGImage();
			m_pendingIma=ima;
			ima.fromHttp(url,onAvatarDownload,new Vector2(128,128));
		}

	}
		
	protected override void onAvatarDownloaded(LGImage ima) {
		// Only the most recent request is accepted. A response for an award that was replaced
		// meanwhile is dropped, so it cannot overwrite the icon or be cached under the wrong id.
		if (ima!=m_pendingIma) {
			return;
		}
		m_pendingIma=null;
		
		LGFileImage imgF=new LGFileImage();
		imgF.contentImageSet(ima.image());
		imgF.save("awards/award_"+m_award.m_id+".png");
		base.onAvatarDownloaded(ima);
	}
	
}
