// Stand-in for namespaces the scripts only import (SDK parts the game never calls): empty namespaces.
namespace SA.Android.GMS.Games.MultiPlayer { }
namespace SA.Android.GMS.Games.RealTime { }
namespace SA.Android.GMS.Games.TurnBased { }
namespace Tapjoy { }
namespace MCAds { }
namespace RotaryHeart.Lib.SerializableDictionary { }
namespace Sydefen_PurchaseManager { }
namespace UnityEngine.SocialPlatforms { }
