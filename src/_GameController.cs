/*
 * Shared declarations: controller and player interfaces, the font choice used by text setup, and
 * terrain-curve generator enums.
 */
using UnityEngine;

public interface IGameController
{
	void GetDeviceResolution();
	void GetDeviceLanguage();
}

public interface IPlayer
{
	bool AddGold(int add);
}

public enum FontType
	{
		Inail,
		Usaf
}

public enum e2dGeneratorCurveMethod
{
	PERLIN,
	MIDPOINT,
	VORONOI,
	WALK,
	PEAKS,

	NUM_METHODS,
}

public enum e2dVoronoiPeakType
{
	LINEAR,
	SINE,
	QUADRATIC,
}
