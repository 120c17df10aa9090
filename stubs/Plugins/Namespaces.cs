// Stand-ins for TouchScript and Unity's Standard Assets: LoadSceneManager only imports these namespaces.
namespace TouchScript.Behaviors { }
namespace UnityStandardAssets.CrossPlatformInput { }
