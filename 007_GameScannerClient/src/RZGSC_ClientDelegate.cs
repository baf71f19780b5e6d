/*
 * Callback signatures taking a ChildStartPathPid, a GameSignature or a GameSignatureWithPid; each
 * returns nothing.
 */
using Ixtelin.GameScannerCommon;

namespace Ixtelin.GameScannerClient
{
    public delegate void ChildStatusDelegate(ChildStartPathPid childPathPid);
    public delegate void GameStatusDelegate (GameSignature signature);
    public delegate void GameStatusExDelegate(GameSignatureWithPid sigWithPid);
}
