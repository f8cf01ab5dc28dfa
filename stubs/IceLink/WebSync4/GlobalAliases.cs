// Compiled with 005 (VALMEBEX.IceLink.WebSync4), not into the IceLink stand-in: global usings are per compilation.
// 005 was renamed from FM.IceLink.WebSync4, where "WebSync.Chat.JoinArgs", "WebSync.PublishArgs" ... named FM.WebSync
// through the FM parent namespace; this alias gives those 19 names their meaning back.
global using WebSync = FM.WebSync;
