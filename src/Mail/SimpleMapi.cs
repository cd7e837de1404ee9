/*
 * Declares the Simple MAPI entry points of MAPI32.DLL with matching ANSI structures. Helpers copy
 * managed struct lists into unmanaged arrays, free those arrays, and turn a nonzero result into an
 * exception. A caller logs on, builds a MapiMessage whose pointer fields come from AllocArray,
 * sends, frees with FreeArray using the same counts, and logs off.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Mivolix.Mail
{
    /// <summary>
    /// Simple MAPI (MAPI32.DLL) の呼び出し。
    /// </summary>
    static class SimpleMapi
    {
        #region 定数
        /// <summary>
        /// 成功を表す結果。
        /// </summary>
        public const uint SUCCESS_SUCCESS = 0;

        /// <summary>
        /// 宛先(To)の受信者。
        /// </summary>
        public const uint MAPI_TO = 1;

        /// <summary>
        /// 送信前にダイアログを表示するフラグ。
        /// </summary>
        public const uint MAPI_DIALOG = 0x00000008;
        #endregion

        #region 構造体
        /// <summary>
        /// 受信者。
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct MapiRecipDesc
        {
            /// <summary>
            /// Field order and types follow the native recipient layout under sequential ANSI
            /// marshaling. Reordering or retyping a field shifts every later field.
            /// </summary>
            public uint ulReserved;
            public uint ulRecipClass;
            public string lpszName;
            public string lpszAddress;
            public uint ulEIDSize;
            public IntPtr lpEntryID;
        }

        /// <summary>
        /// 添付ファイル。
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct MapiFileDesc
        {
            public uint ulReserved;
            public uint flFlags;
            public uint nPosition;
            public string lpszPathName;
            public string lpszFileName;
            public IntPtr lpFileType;
        }

        /// <summary>
        /// メッセージ。
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public class MapiMessage
        {
            /// <summary>
            /// This is a class rather than a struct, so it is marshaled by reference and
            /// MAPISendMail receives a pointer to it. Pointer fields stay zero unless set.
            /// </summary>
            public uint ulReserved;
            public string lpszSubject;
            public string lpszNoteText;
            public string lpszMessageType;
            public string lpszDateReceived;
            public string lpszConversationID;
            public uint flFlags;
            public IntPtr lpOriginator;
            public uint nRecipCount;
            public IntPtr lpRecips;
            public uint nFileCount;
            public IntPtr lpFiles;
        }
        #endregion

        #region MAPI32.DLL
        /// <summary>
        /// The password may be null. The session handle comes back through the out parameter.
        /// </summary>
        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        public static extern uint MAPILogon(IntPtr ulUIParam, string lpszProfileName, string lpszPassword, uint flFlags, uint ulReserved, out IntPtr lplhSession);

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        public static extern uint MAPISendMail(IntPtr lhSession, IntPtr ulUIParam, MapiMessage lpMessage, uint flFlags, uint ulReserved);

        /// <summary>
        /// It takes no strings, so no character set is given.
        /// </summary>
        [DllImport("MAPI32.DLL")]
        public static extern uint MAPILogoff(IntPtr lhSession, IntPtr ulUIParam, uint flFlags, uint ulReserved);
        #endregion

        #region メソッド
        /// <summary>
        /// 構造体の配列をアンマネージメモリに書き出す。
        /// </summary>
        /// <param name="items">書き出す構造体</param>
        /// <returns>配列の先頭。空の場合は IntPtr.Zero</returns>
        public static IntPtr AllocArray<T>(List<T> items) where T : struct
        {
            // An empty list yields a null pointer, which pairs with a count of zero in the
            // message.
            if (items.Count == 0)
            {
                return IntPtr.Zero;
            }
            // Elements sit back to back. For an element size s and 3 items, the block holds 3s
            // bytes and item 2 starts at offset 2s.
            int size = Marshal.SizeOf<T>();
            IntPtr array = Marshal.AllocHGlobal(size * items.Count);
            for (int i = 0; i < items.Count; ++i)
            {
                // fDeleteOld is false because the block is freshly allocated. StructureToPtr also
                // allocates unmanaged copies of the string fields, which FreeArray releases.
                Marshal.StructureToPtr(items[i], array + size * i, false);
            }
            return array;
        }

        /// <summary>
        /// AllocArrayで書き出した配列を解放する。
        /// </summary>
        /// <param name="array">配列の先頭</param>
        /// <param name="count">要素数</param>
        public static void FreeArray<T>(IntPtr array, int count) where T : struct
        {
            int size = Marshal.SizeOf<T>();
            for (int i = 0; i < count; ++i)
            {
                // DestroyStructure frees each element's string copies before the block itself is
                // freed. For a count of zero the loop is skipped.
                Marshal.DestroyStructure<T>(array + size * i);
            }
            Marshal.FreeHGlobal(array);
        }

        /// <summary>
        /// MAPIの結果が成功でない場合は例外を投げる。
        /// </summary>
        /// <param name="function">呼び出した関数名</param>
        /// <param name="result">MAPIの結果</param>
        public static void Check(string function, uint result)
        {
            // For example, a result of 3 from MAPISendMail becomes the message "MAPISendMail
            // failed with MAPI result 3."
            if (result != SUCCESS_SUCCESS)
            {
                throw new InvalidOperationException(function + " failed with MAPI result " + result + ".");
            }
        }
        #endregion
    }
}
