// Stand-in for the platform's sign-on library (CalleriaSingleSignOn.dll), which is not available
// here. The system test calls none of its members: it takes the library's presence beside the exe
// as the sign-on being installed (Engine.IsSsoEnabled), so this assembly holds no type.
