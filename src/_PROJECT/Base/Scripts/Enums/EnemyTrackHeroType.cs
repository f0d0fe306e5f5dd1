/// <summary>
/// Six enemy facing modes; None is 0, the default for unset fields.
/// </summary>
public enum EnemyTrackHeroType
{
	None,
	Track,
	TrackFlat,
	FaceFlat,
	FaceHalfFlat,
	TrackFlatLocalSpace
}
