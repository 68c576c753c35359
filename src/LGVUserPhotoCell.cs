/// <summary>
/// One photo of the album screen: the album photo with its caption.
/// </summary>
public class LGVUserPhotoCell : LGVAlbumPhoto {
}
