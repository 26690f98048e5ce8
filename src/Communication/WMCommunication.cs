/*
 * Exchanges messages between this process and two external windows through Win32 messaging: a
 * player preview window and an authoring window. Open and close requests are broadcast to every
 * top-level window using message IDs registered by name in the constructor. Text goes to the
 * player window, and marshaled EditData structures go to the authoring window, each sent as a
 * WM_COPYDATA message. The two window handles are static, so all instances share them. They are
 * filled by FindWindow at construction, looked up again when a send finds them zero, and the open
 * broadcast clears the player handle so the next player send looks it up afresh.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using TriggerActionsViewer.Draw;
using TriggerActionsViewer.Utils;

namespace TriggerActionsViewer.Communication
{
    class WMCommunication
    {
        // <summary>
        // FOR COPYDATA 
        // </summary>
        private const int WM_COPYDATA = 0x4A;
        /// <summary>
        /// Same layout as the Win32 COPYDATASTRUCT: dwData is a caller-chosen tag, cbData the
        /// payload size in bytes, lpData the payload. Here the marshaler passes lpData as a
        /// null-terminated ANSI string copied to native memory for the duration of the call.
        /// </summary>
        public struct COPYDATASTRUCT_STRING
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }
        /// <summary>
        /// Variant whose lpData is a raw pointer, so the caller must allocate the native payload,
        /// keep it alive through the send and free it afterwards.
        /// </summary>
        public struct COPYDATASTRUCT_POINTER
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }
        /// <summary>
        /// SendMessage is synchronous: it returns only after the target window has handled the
        /// message, and WM_COPYDATA data is valid to the receiver only during that call.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, uint wParam, ref COPYDATASTRUCT_STRING lParam);
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, uint wParam, ref COPYDATASTRUCT_POINTER lParam);

        /// <summary>
        /// As a target handle, HWND_BROADCAST makes PostMessage deliver to every top-level window.
        /// </summary>
        const uint HWND_BROADCAST = 0xFFFF;
        /// <summary>
        /// RegisterWindowMessage returns the same ID to every process that registers the same
        /// string, which lets other applications recognize these open and close requests.
        /// </summary>
        private uint openPreviewMsg;
        private uint closePreviewMsg;
        private const int WM_USER = 0x0400;
        public const int EXT_EVT_PROC_EVENT = (WM_USER + 6);
        public const int EXT_EVT_PROC_PAGE = (WM_USER + 5);
        [DllImport("user32", EntryPoint = "RegisterWindowMessage")]
        public static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32", EntryPoint = "PostMessage")]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, uint wParam, uint lParam);

        [DllImport("user32", EntryPoint = "FindWindow")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);


        [DllImport("MyDll.dll")]
        public extern static void MyFunc(out IntPtr list, [MarshalAs(UnmanagedType.I4)] out int nCount);

        /// <summary>
        /// Zero means the window has not been found yet. The send paths treat zero as a cue to run
        /// the lookup again.
        /// </summary>
        public static IntPtr playerPreview_Hwnd = IntPtr.Zero;
        public static IntPtr author_Hwnd = IntPtr.Zero;

        public WMCommunication()
        {
            openPreviewMsg = RegisterWindowMessage("OPENPLAYERPREVIEWER");
            closePreviewMsg = RegisterWindowMessage("CLOSEEVENTVIEWER");
            GetFindPlayerWindow();
            GetFindAuthorWindow();
        }

        /// <summary>
        /// Matches on both window class and title, and overwrites the shared handle either way, so
        /// a failed lookup resets it to zero.
        /// </summary>
        public bool GetFindPlayerWindow()
        {
            playerPreview_Hwnd = FindWindow("MagicInfoPlayerMsgClass", "MagicInfoPlayerMsgWindow");
            if (playerPreview_Hwnd != IntPtr.Zero)
            {
                UserLog.GetInstance().InfLog("GetFindWindow() : Success !! (ClassName : MagicInfoPlayerMsgClass, WindowName :MagicInfoPlayerMsgWindow)");
                return true;
            }
            else
            {
                UserLog.GetInstance().ErrorLog("GetFindWindow() : Failed !!");
                return false;
            }
        }

        public bool GetFindAuthorWindow()
        {
            // A null title matches any title, so the first top-level window with this class is
            // taken.
            author_Hwnd = FindWindow("VcMainFrame", null);
            if (author_Hwnd != IntPtr.Zero)
            {
                UserLog.GetInstance().InfLog("GetFindWindow() : Success !! (ClassName : VcMainFrame, WindowName :null)");
                return true;
            }
            else
            {
                UserLog.GetInstance().ErrorLog("GetFindWindow() : Failed !!");
                return false;
            }
        }

        /// <summary>
        /// The value of dw travels unchanged in dwData. The message goes out only if the player
        /// window can be found.
        /// </summary>
        public void CreateCopyDataStructAndSendMsgToPlayer(IntPtr dw, string msg)
        {
            //송신 구조체 생성
            COPYDATASTRUCT_STRING cds;
            cds.dwData = dw;
            byte[] sarr = System.Text.Encoding.Default.GetBytes(msg);
            // The extra byte covers the terminating null that LPStr marshaling appends. For
            // example, "abc" gives 3 bytes plus 1, so cbData is 4.
            cds.cbData = sarr.Length + 1;
            cds.lpData = msg;    // 보낼 데이터
            SendMessage(cds);
        }

        /// <summary>
        /// A null list sends nothing. Otherwise each EditData in the list goes out as its own
        /// WM_COPYDATA message, in list order.
        /// </summary>
        public void CreateCopyDataStructAndSendMsgToAuthor(List<DrawingManager.EditData> editdatas)
        {
            if (editdatas == null)
            {
                return;
            }
            for (int i = 0; i < editdatas.Count; i++)
            {
                DrawingManager.EditData editdata = editdatas[i];
                //송신 구조체 생성
                COPYDATASTRUCT_POINTER cds;
                // Every EditData message carries dwData 1, whatever its contents.
                cds.dwData = (IntPtr)0x1;
                // Marshal.SizeOf gives the size of the struct's unmanaged layout, which is the
                // number of bytes copied into the buffer below.
                cds.cbData = Marshal.SizeOf(editdata);
                IntPtr editDataPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(editdata));
                Marshal.StructureToPtr(editdata, editDataPtr, true);
                cds.lpData = editDataPtr;
                IntPtr cdsPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(cds));
                Marshal.StructureToPtr(cds, cdsPtr, true);
                SendMessage(cds);
                // Freeing right after the send is valid because SendMessage does not return until
                // the receiver has finished with the data.
                Marshal.FreeCoTaskMem(cdsPtr);
                Marshal.FreeCoTaskMem(editDataPtr);
            }
        }

        // 플레이어 미리보기 창에 Message를 보낸다.
        private void SendMessage(COPYDATASTRUCT_STRING cd)
        {
            //이전에 Window를 못찾았으면 
            if (playerPreview_Hwnd == IntPtr.Zero)
            {
                //찾기
                if (!GetFindPlayerWindow())
                {
                    //못찾으면 return
                    return;
                }
            }
            // Reached only with a non-zero handle, either cached or just found.
            UserLog.GetInstance().InfLog("SendMessage() - HWND :" + playerPreview_Hwnd + " ,WM_COPYDATA : " + WM_COPYDATA + " , CopyData : " + cd);
            SendMessage(playerPreview_Hwnd, WM_COPYDATA, 0, ref cd);
        }

        // 저작 도구 창에 Message를 보낸다.
        private void SendMessage(COPYDATASTRUCT_POINTER cd)
        {
            //이전에 Window를 못찾았으면 
            if (author_Hwnd == IntPtr.Zero)
            {
                //찾기
                GetFindAuthorWindow();
            }
            // The send goes ahead whether or not the lookup above found the window.
            SendMessage(author_Hwnd, WM_COPYDATA, 0, ref cd);
        }

        public void PostOpenMessageByBroadCast(uint wParam)
        {
            UserLog.GetInstance().InfLog("PostOpenMessageByBroadCast() - HWND :" + HWND_BROADCAST + " , SelectedPageIndex :" + wParam);
            // PostMessage queues the message and returns at once. The wParam value, which the log
            // labels as the selected page index, is passed through unchanged, and lParam is always
            // 0.
            PostMessage(new IntPtr(HWND_BROADCAST), openPreviewMsg, wParam, 0);
            // Clearing the handle makes the next player send run FindWindow again instead of
            // reusing a handle found before the open request.
            playerPreview_Hwnd = IntPtr.Zero;
        }

        public void PostCloseMessageByBroadCast(uint wParam)
        {
            UserLog.GetInstance().InfLog("PostCloseMessageByBroadCast() - HWND :" + HWND_BROADCAST);
            // Unlike the open broadcast, this leaves the cached player handle in place.
            PostMessage(new IntPtr(HWND_BROADCAST), closePreviewMsg, wParam, 0);
        }

    }
}
