// Stand-in for the engine's small enums (message options, space, reachability, orientation, flags).
using System;

namespace UnityEngine {

public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
public enum Space { World = 0, Self = 1 }
[Flags] public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

}
