/*
 * Shows a gift's icon from a local file cache keyed by gift id. On a cache miss it downloads the
 * icon from the gift's URL and caches what arrives.
 */
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;

using SELSALIO.Models;


using UnityEngine;

public class LGVGiftIcon : LGVImage {

	protected LGMGift m_gift;

	private LGImage m_pendingImage;

	protected LGVGiftIcon() {
	}

	public void presentDownloadfromHttp(LGMGift gift) {
		m_gift=gift;
		m_pendingImage=null;

		string url=gift.m_icon;

		if (url==null || url.Length<1) {
			setImage(null);
			return;
		}

		showIndicator();
		LGFileImage imgF=new LGFileImage();
		if (imgF.load("presents/gift_"+gift.m_id+".png")) {

			setImage(imgF.contentImage());
		} else {

			LGImage ima=new LGImage();
			m_pendingImage=ima;
			// The request is remembered so that onAvatarDownloaded can ignore answers to any
			// earlier request.
			ima.fromHttp(url,onAvatarDownload,new Vector2(128,128));
		}

	}

	protected override void onAvatarDownloaded(LGImage ima) {
		if (ima!=m_pendingImage) {
			return;
		}
		m_pendingImage=null;

		LGFileImage imgF=new LGFileImage();
		imgF.contentImageSet(ima.image());

		// The icon is saved before it is displayed, so the next call for this gift loads it from
		// the file.
		imgF.save("presents/gift_"+m_gift.m_id+".png");
		base.onAvatarDownloaded(ima);
	}

}
