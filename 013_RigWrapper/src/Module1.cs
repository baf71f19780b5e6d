/*
 * Holds the native support routines of a mixed managed and native module: entry points into C
 * runtime, Windows, string-conversion and overlay (IGL_) functions; inline helpers that work on
 * standard-library strings and stream buffers through raw byte offsets; bridges that route native
 * callbacks to managed interfaces; and the module's load and unload machinery. Native callback
 * structs reach their managed targets by reading a GCHandle stored at a fixed offset and casting
 * its Target. Initialize counts the app domain and sets a phase-specific error message before
 * InitializeCore runs, while DomainUnload and Cleanup undo that count and call ShutdownDomain when
 * the last domain leaves. Exit callbacks live in an encoded, growable array of function pointers
 * guarded by a reference-counted Monitor lock, so an _initatexit_ routine must run before
 * _atexit_helper can register anything.
 */
using System; 
using System.Runtime; 
using System.Security; 
using System.Threading;
using System.Runtime.CompilerServices; 
using System.Runtime.InteropServices; 
using System.Runtime.ConstrainedExecution; 

internal partial class Module1 {  
  /// <summary>
  /// Every static here has FixedAddressValueType, so it keeps one address for the life of the
  /// module and native code can hold pointers to it. unloadStarted is swapped to 1 by DomainUnload
  /// so that the unload work runs only once.
  /// </summary>
  [FixedAddressValueType]
  internal static int unloadStarted; 
  /// <summary>
  /// Progress markers for each initialization phase. The Reset methods below return each of them to
  /// Uninitialized.
  /// </summary>
  [FixedAddressValueType]
  internal static ModuleSupport.Progress.State vtablesInitState; 
  /// <summary>
  /// Cleared by ResetNativeInitialized.
  /// </summary>
  [FixedAddressValueType]
  internal static bool nativeInitialized; 
  [FixedAddressValueType]
  internal static ModuleSupport.Progress.State nativeInitState; 
  /// <summary>
  /// DomainUnload acts only while this is nonzero, so an unload that arrives before initialization
  /// finishes does nothing.
  /// </summary>
  [FixedAddressValueType]
  internal static int initialized; 
  [FixedAddressValueType]
  internal static ModuleSupport.Progress.State processInitState; 
  [FixedAddressValueType]
  internal static ModuleSupport.Progress.State appDomainInitState; 
  /// <summary>
  /// Capacity of the app-domain exit list, counted in entries rather than bytes.
  /// _initatexit_app_domain starts it at 32, which matches its 128-byte block at 4 bytes per entry.
  /// </summary>
  [FixedAddressValueType]
  internal static uint __exit_list_size_app_domain; 
  /// <summary>
  /// The begin and end of the app-domain exit list. Both are stored encoded by EncodePointer and
  /// must go through DecodePointer before they are dereferenced.
  /// </summary>
  [FixedAddressValueType]
  internal static unsafe delegate*<void>* __onexitbegin_app_domain; 
  [FixedAddressValueType]
  internal static unsafe delegate*<void>* __onexitend_app_domain; 
  /// <summary>
  /// Raw GCHandle value for the lock object, or null when no lock exists. GetLockHandle boxes it
  /// back into a GCHandle.
  /// </summary>
  [FixedAddressValueType]
  internal static unsafe void* lockHandle; 
  /// <summary>
  /// Number of InitializeLock calls not yet matched by ReleaseLock. RemoveLockReference destroys
  /// the lock when this drops to zero.
  /// </summary>
  [FixedAddressValueType]
  internal static int lockRefCount; 

  [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "DecodePointer", CallingConvention=CallingConvention.StdCall)] 
  [System.Runtime.ConstrainedExecution.ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [System.Security.SuppressUnmanagedCodeSecurity] 
  [System.Security.SecurityCritical]
  public extern unsafe static void* DecodePointer(void* Ptr) ;     
 
  [System.Runtime.InteropServices.DllImport("MSVCR100.dll", EntryPoint = "_encoded_null", CallingConvention=CallingConvention.Cdecl)] 
  [System.Security.SecurityCritical]
  [System.Security.SuppressUnmanagedCodeSecurity] 
  [System.Runtime.ConstrainedExecution.ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  public extern unsafe static void* _encoded_null(); 
 
  [System.Runtime.InteropServices.DllImport("KERNEL32.dll", EntryPoint = "EncodePointer", CallingConvention=CallingConvention.StdCall)] 
  [System.Security.SecurityCritical]
  [System.Runtime.ConstrainedExecution.ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [System.Security.SuppressUnmanagedCodeSecurity] 
  public extern unsafe static void* EncodePointer(void* Ptr) ;     

  /// <summary>
  /// The imports from here on are called as unmanaged ThisCall, Cdecl or StdCall functions. The
  /// ThisCall ones take the object pointer as their first argument, and the helpers further down
  /// use them to manipulate stream buffers, strings and exceptions by address.
  /// </summary>
  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void FacetIncref(std.locale.facet* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void StreamBufferDestruct(std.stream_buffer* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void IosObjectDestruct(std.ios_object* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void StreamGuardDestruct(std.stream_guard* p0);

  /// <summary>
  /// Accessors and setters for the three read pointers (Eback, Gptr, Egptr) and three write
  /// pointers (Pbase, Pptr, Epptr) of a stream buffer. Pbackfail, Underflow and StringBufferTidy
  /// are built entirely on these.
  /// </summary>
  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe sbyte* Eback(std.stream_buffer* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe sbyte* Gptr(std.stream_buffer* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe sbyte* Pbase(std.stream_buffer* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe sbyte* Pptr(std.stream_buffer* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe sbyte* Egptr(std.stream_buffer* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void Gbump(std.stream_buffer* p0, int p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void Setg(std.stream_buffer* p0, sbyte* p1, sbyte* p2, sbyte* p3);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe sbyte* Epptr(std.stream_buffer* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void Pbump(std.stream_buffer* p0, int p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void Setp(std.stream_buffer* p0, sbyte* p1, sbyte* p2);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void Setp(std.stream_buffer* p0, sbyte* p1, sbyte* p2, sbyte* p3);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe sbyte* PutEnd(std.stream_buffer* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe std.ios_object* IosObjectConstruct(std.ios_object* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe std.stream_guard* StreamGuardConstruct(std.stream_guard* p0, std.stream_buffer* p1, [MarshalAs(UnmanagedType.U1)] bool p2, int p3);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe std.stream_buffer* StreamBufferConstruct(std.stream_buffer* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int strcat_s(sbyte* p0, uint p1, sbyte* p2);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int strcpy_s(sbyte* p0, uint p1, sbyte* p2);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void ThrowOutOfRange(sbyte* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void ThrowLengthError(sbyte* p0);

  /// <summary>
  /// Raw allocation and release pair. Strings and buffers allocated here are later freed with
  /// delete in the Tidy and Assign helpers.
  /// </summary>
  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void* @new(uint p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe std.exception* ExceptionConstruct(std.exception* p0, std.exception* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void ReleaseMemory(void* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void* memmove(void* p0, void* p1, uint p2);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void __ExceptionPtrCopy(void* p0, void* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void delete(void* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void ExceptionDestruct(std.exception* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe std.exception* ExceptionConstruct(std.exception* p0, sbyte** p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void OutputDebugStringA(sbyte* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern int __CxxQueryExceptionSize();

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int __CxxDetectRethrow(void* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern uint GetLastError();

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe HINSTANCE__* LoadLibraryA(sbyte* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe uint GetModuleFileNameA(HINSTANCE__* p0, sbyte* p1, uint p2);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe sbyte* NativeStrrchr(sbyte* p0, int p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe long _time64(long* p0);

  /// <summary>
  /// Message-list readers for the overlay library. Every string they hand out, narrow or wide, must
  /// be released with the matching IGL_FreeMessageString or IGL_FreeMessageStringW, and every list
  /// with IGL_FreeMessageListType, as ApplyJavascriptMessage does.
  /// </summary>
  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void IGL_FreeMessageListType(void* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_GetMessageListBoolValue(void* p0, int p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe double IGL_GetMessageListDoubleValue(void* p0, int p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int IGL_GetMessageListIntValue(void* p0, int p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void IGL_FreeMessageStringW(char* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe char* IGL_GetMessageListStringValueW(void* p0, int p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe IGL_VALUE_TYPES IGL_GetMessageListValueType(void* p0, int p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int IGL_GetMessageListCount(void* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void* IGL_GetMessageArgumentList(void* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void IGL_FreeMessageString(sbyte* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe sbyte* IGL_GetMessageName(void* p0);

  /// <summary>
  /// The cef_string set and clear pair manages the string record embedded in window-info structs.
  /// WindowInfoSet fills it and WindowInfoClear and WindowInfoRelease empty it.
  /// </summary>
  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int cef_string_utf16_set(char* p0, uint p1, _cef_string_utf16_t* p2, int p3);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void cef_string_utf16_clear(_cef_string_utf16_t* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern int SetProcessDPIAware();

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int FreeLibrary(HINSTANCE__* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe HINSTANCE__* LoadLibraryW(char* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void* LoadImageW(HINSTANCE__* p0, char* p1, uint p2, int p3, int p4, uint p5);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int SetWindowTextW(HWND__* p0, char* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_EnableDevtoolsAfterBrowserCreated(HWND__* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_EnableBorders(HWND__* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_SetDragRects(HWND__* p0, tagRECT* p1, int p2);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_IngameBringWindowToTop(HWND__* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_SetWindowAttribute(HWND__* p0, IGL_WIN_ATTRIBUTE p1, [MarshalAs(UnmanagedType.U1)] bool p2);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_SetInGamePosition(HWND__* p0, int p1, int p2);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_GetInGamePosition(HWND__* p0, int* p1, int* p2);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void IGL_ExecuteJavaScriptW(HWND__* p0, char* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_UnregisterMessageCallback(HWND__* p0, sbyte* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_RegisterMessageCallback(HWND__* p0, sbyte* p1, IGLMessageCallback* p2);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_UnregisterHotKey(HWND__* p0, int p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_RegisterHotKey(HWND__* p0, int p1, uint p2, uint p3);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int FlashWindowEx(FLASHWINFO* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int ReleaseDC(HWND__* p0, HDC__* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int GetDeviceCaps(HDC__* p0, int p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe HDC__* GetDC(HWND__* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern int GetSystemMetrics(int p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_GetGameResolution(int* p0, int* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int GetWindowRect(HWND__* p0, tagRECT* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int SetWindowPos(HWND__* p0, HWND__* p1, int p2, int p3, int p4, int p5, uint p6);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int SetForegroundWindow(HWND__* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool IGL_GetInGameState();

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int GetWindowPlacement(HWND__* p0, tagWINDOWPLACEMENT* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int ShowWindow(HWND__* p0, int p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int IsWindowVisible(HWND__* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_HideWindow(HWND__* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_ShowWindow(HWND__* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_SetAlpha(HWND__* p0, byte p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_UnregisterContainer(HWND__* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_RegisterContainer(HWND__* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void IGL_DestroyContainer(HWND__* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_UnregisterCallbacks(HWND__* p0, IIGL_Callbacks* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern uint GetCurrentThreadId();

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe uint SetClassLongW(HWND__* p0, int p1, int p2);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_SetNoTaskBarContainer(HWND__* p0);

  /// <summary>
  /// Creates a container window that reports events through the given callback table. Those events
  /// land in the Rig* bridge methods further down.
  /// </summary>
  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe HWND__* IGL_CreateContainer(sbyte* p0, IIGL_Callbacks* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int GetMonitorInfoW(HMONITOR__* p0, tagMONITORINFO* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe HMONITOR__* MonitorFromWindow(HWND__* p0, uint p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int GetCursorPos(tagPOINT* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int cef_string_utf16_to_utf8(char* p0, uint p1, _cef_string_utf8_t* p2);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void cef_string_utf8_clear(_cef_string_utf8_t* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe HWND__* IGL_GetInGameWindow();

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool IGL_SetOverlayInputMode([MarshalAs(UnmanagedType.U1)] bool p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool IGL_GetOverlayInputMode();

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern bool IGL_InitGameCatcher();

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void* IGL_GetBrowser(HWND__* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe HMONITOR__* MonitorFromPoint(tagPOINT p0, uint p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static extern unsafe bool IGL_SetTaskBarContainer(HWND__* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int SetWindowPlacement(HWND__* p0, tagWINDOWPLACEMENT* p1);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern double ceil(double p0);

  /// <summary>
  /// Declared without DllImport, so the call binds to an unmanaged method inside this same module.
  /// </summary>
  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe void* _getFiberPtrId();

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern void _amsg_exit(int p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern void __security_init_cookie();

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern void Sleep(uint p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern void _cexit();

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

  [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  internal static extern void terminate();

  /// <summary>
  /// Thin wrapper over _time64. It passes the caller's pointer through unchanged, so it both
  /// returns the time and stores it there when the pointer is non-null.
  /// </summary>
  internal unsafe static long Time(long* _Time) {
    return _time64(_Time);
  }

  internal unsafe static sbyte* strrchr(sbyte* _Str, int _Ch) {
    return NativeStrrchr(_Str, _Ch);
  }

  /// <summary>
  /// Starts debug output for the given instance at level 0, with DbgLevel as the third argument.
  /// </summary>
  internal unsafe static void DbgInit(HINSTANCE__* hinst) {
    DbgInitLevel(
        hinst,
        0,
        DbgLevel);
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal unsafe static std._Exception_ptr* ExceptionPtrCopy(std._Exception_ptr* self, std._Exception_ptr* _Rhs) {
    __ExceptionPtrCopy(
        (void*)self,
        (void*)_Rhs);

    return self;
  }

  /// <summary>
  /// memmove counts bytes while this counts wide characters, so the count is doubled by the shift.
  /// For example, 5 characters move 10 bytes. Overlapping ranges are allowed.
  /// </summary>
  internal unsafe static char* wmemmove(char* _S1, char* _S2, uint _N) {
    return (char*)memmove(
        _S1, 
        _S2, 
        _N << 1);
  }

  internal unsafe static char* MoveWide(char* _First1, char* _First2, uint _Count) {
    return (char*)memmove(
        _First1, 
        _First2, 
        _Count << 1);
  }

  /// <summary>
  /// Copies one UTF-16 code unit as a raw 16-bit value.
  /// </summary>
  internal unsafe static void AssignWide(char* _Left, char* _Right) {
    *(ushort*)_Left = *(ushort*)_Right;
  }

  /// <summary>
  /// Copies the first word of the parent into the iterator only when a parent is given. A null
  /// parent leaves the iterator's contents as they were.
  /// </summary>
  internal unsafe static void AdoptIterator(std._Iterator_base12* self, std._Container_base12* _Parent) {
    if (_Parent != null) {
      *(int*)self = *(int*)_Parent;
    }
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal unsafe static std.empty_type* CopyAssign(std.empty_type* self, std.empty_type* other) {
    return self;
  }

  internal unsafe static void RuntimeErrorDestruct(std.runtime_error* self) {
    ExceptionDestruct((std.exception*)self);
  }

  /// <summary>
  /// Makes self share _Right's facet pointer and raises the facet's reference count. Without
  /// FacetIncref, destroying either locale would release a facet the other still uses.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  internal unsafe static std.locale* LocaleCopy(std.locale* self, std.locale* _Right) {
    std.locale.facet* facet = *(std.locale.facet**)_Right;
    *(std.locale.facet**)self = facet;
    FacetIncref(facet);

    return self;
  }

  internal unsafe static void SystemErrorDestruct(std.system_error* self) {
    ExceptionDestruct((std.exception*)self);
  }

  internal unsafe static void FailureDestruct(std.ios_base.failure* self) {
    ExceptionDestruct((std.exception*)self);
  }

  /// <summary>
  /// The ios part of a string stream begins 80 bytes in. It is torn down in two steps: first the
  /// virtual-base destructor, then the ios object itself.
  /// </summary>
  internal unsafe static void StringStreamDestruct(std.string_stream* self) {
    std.string_stream* iosPart = (std.string_stream*)((sbyte*)self + 80);
    IosVirtualBaseDestruct(iosPart);

    IosObjectDestruct((std.ios_object*)iosPart);
  }

  /// <summary>
  /// A LogMessage holds an 8-byte prefix before its embedded string stream. The ios part therefore
  /// sits at 8 + 80 = 88 bytes, and it is destroyed in the same two steps as StringStreamDestruct.
  /// </summary>
  internal unsafe static void LogMessageDestruct(cef.logging.LogMessage* self) {
    std.string_stream* iosPart = (std.string_stream*)((sbyte*)self + 8 + 80);
    IosVirtualBaseDestruct(iosPart);

    IosObjectDestruct((std.ios_object*)iosPart);
  }

  internal unsafe static cef.logging.LogMessage.SaveLastError* SaveLastErrorConstruct(cef.logging.LogMessage.SaveLastError* self) {
    return self;
  }

  internal unsafe static void SaveLastErrorDestruct(cef.logging.LogMessage.SaveLastError* self) {
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal unsafe static std.wide_string* WideStringConstruct(std.wide_string* self, std.wide_string* _Right) {
    *(int*)((sbyte*)self + 20) = 7;
    *(int*)((sbyte*)self + 16) = 0;
    *(short*)self = 0;
    WideStringAssign(
        self, 
        _Right, 
        0U, 
        uint.MaxValue);

    return self;
  }

  /// <summary>
  /// A capacity of 8 or more means the characters live in a heap block owned by this string, so
  /// that block is freed before the string is reset to the empty in-place form with capacity 7.
  /// </summary>
  internal unsafe static void WideStringTidy(std.wide_string* self) {
    if (8U <= (uint)(*(int*)((sbyte*)self + 20))) {
      delete(*(void**)self);
    }

    *(int*)((sbyte*)self + 20) = 7;
    *(int*)((sbyte*)self + 16) = 0;
    *(short*)self = 0;
  }

  /// <summary>
  /// Puts a character back in front of the read position. This needs a read pointer that is not
  /// already at Eback, plus one of the following: _Meta is -1; _Meta equals the previous character;
  /// or bit 2 of the state word at offset 64 is clear. That bit is set by StringBufferGetState when
  /// the open mode lacks bit 2.
  /// </summary>
  internal unsafe static int Pbackfail(std.string_buffer* self, int _Meta) {
    std.stream_buffer* buffer = (std.stream_buffer*)self;
    if (Gptr(buffer) != null
          && Gptr(buffer) > Eback(buffer)
          && (-1 == _Meta
            || (sbyte)_Meta == *(Gptr(buffer) - 1)
            || (*(int*)((sbyte*)self + 64) & 2) == 0)) {
      // The read position moves back first, so that the write on the next line replaces the
      // character just before the old position. With _Meta of -1 the position moves back but the
      // buffer is left untouched.
      Gbump(
          buffer, 
          -1);

      if (-1 != _Meta) {
        *Gptr(buffer) = (sbyte)_Meta;
      }

      // A successful put-back of -1 reports 0 instead, so the caller never mistakes success for
      // the -1 failure value.
      int result;
      if (_Meta == -1) {
        result = 0;
      }
      else {
        result = _Meta;
      }

      return result;
    }

    return -1;
  }

  /// <summary>
  /// Returns the next readable character as an unsigned byte, or -1 when nothing can be read. The
  /// byte cast matters because a stored 0xFF would otherwise come back as -1 and look like end of
  /// input.
  /// </summary>
  internal unsafe static int Underflow(std.string_buffer* self) {
    std.stream_buffer* buffer = (std.stream_buffer*)self;
    if (Gptr(buffer) == null) {
      return -1;
    }

    if (Gptr(buffer) < Egptr(buffer)) {
      return (byte)(*Gptr(buffer));
    }

    // Bit 4 of the state word blocks reading (StringBufferGetState sets it when the mode lacks bit
    // 1). Without it, and once there is a write area, characters written beyond the read end can
    // be made readable.
    if ((*(int*)((sbyte*)self + 64) & 4) == 0 && Pptr(buffer) != null) {
      // The pointer at offset 60 is a high-water mark for written data. It is raised to Pptr so
      // that data written since the last call counts as well.
      sbyte** seekHigh = (sbyte**)((sbyte*)self + 60);
      if (Pptr(buffer) > Gptr(buffer) || *seekHigh > Gptr(buffer)) {
        if (*seekHigh < Pptr(buffer)) {
          *seekHigh = Pptr(buffer);
        }

        // Widens the read area to end at the high-water mark while keeping the current read
        // position. For example, if Gptr equals Egptr at 10 bytes in and Pptr is at 15, the read
        // area grows to 15 and the character at offset 10 is returned.
        Setg(
            buffer, 
            Eback(buffer), 
            Gptr(buffer), 
            *seekHigh);

        return (byte)(*Gptr(buffer));
      }
    }

    return -1;
  }

  internal unsafe static std.char_allocator* CharAllocatorConstruct(std.char_allocator* self) {
    return self;
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal unsafe static std.char_allocator* CharAllocatorConstruct(std.char_allocator* self, std.char_allocator* other) {
    return self;
  }

  /// <summary>
  /// The size argument is ignored, because delete needs only the pointer.
  /// </summary>
  internal unsafe static void CharAllocatorDeallocate(std.char_allocator* self, sbyte* _Ptr, uint __unnamed001) {
    delete((void*)_Ptr);
  }

  /// <summary>
  /// Reads the length stored at offset 16, counted in characters rather than bytes.
  /// </summary>
  internal unsafe static uint WideStringSize(std.wide_string* self) {
    return (uint)(*(int*)((sbyte*)self + 16));
  }

  internal unsafe static std.wide_allocator_wrapper* WideAllocatorWrapperConstruct(std.wide_allocator_wrapper* self, std.wide_allocator* _Al) {
    return self;
  }

  internal unsafe static void WideAllocatorWrapperDestruct(std.wide_allocator_wrapper* self) {
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal unsafe static std.wide_allocator* WideAllocatorConstruct(std.wide_allocator* self, std.wide_allocator* other) {
    return self;
  }

  /// <summary>
  /// Bit 1 of the state word marks a buffer block that this string buffer allocated itself. Only
  /// then is the block starting at Eback deleted, before both areas, the high-water mark and that
  /// bit are cleared.
  /// </summary>
  internal unsafe static void StringBufferTidy(std.string_buffer* self) {
    std.stream_buffer* buffer = (std.stream_buffer*)self;
    if ((*(int*)((sbyte*)self + 64) & 1) != 0) {
      if (Pptr(buffer) != null) {
        Epptr(buffer);
      }
      else {
        Egptr(buffer);
      }

      Eback(buffer);

      delete((void*)Eback(buffer));
    }

    // Clears the read and write areas even when the block was not owned. After this the buffer has
    // no storage and Underflow returns -1.
    Setg(
        buffer, 
        null, 
        null, 
        null);

    Setp(
        buffer, 
        null, 
        null);

    *(int*)((sbyte*)self + 60) = 0;
    *(int*)((sbyte*)self + 64) = *(int*)((sbyte*)self + 64) & -2;
  }

  /// <summary>
  /// Sets the length and writes a zero terminator right after the last character. It picks the heap
  /// block or the in-place storage using the same capacity threshold of 8. For example, a new size
  /// of 3 writes the terminator at byte offset 6 of the data.
  /// </summary>
  internal unsafe static void WideStringEos(std.wide_string* self, uint _Newsize) {
    *(int*)((sbyte*)self + 16) = (int)_Newsize;
    char* data;
    if (8U <= (uint)(*(int*)((sbyte*)self + 20))) {
      data = *(char**)self;
    }
    else {
      data = (char*)self;
    }

    *(short*)((sbyte*)data + _Newsize * 2U) = 0;
  }

  internal unsafe static void WideAllocatorDeallocate(std.wide_allocator* self, char* _Ptr, uint __unnamed001) {
    delete((void*)_Ptr);
  }

  /// <summary>
  /// Turns open-mode bits into state-word bits. Mode bit 1 clear sets state 4 and mode bit 2 clear
  /// sets state 2, while mode bits 8 and 4 carry over as state 8 and 16. For example, mode 1 gives
  /// 2, mode 2 gives 4, and mode 3 gives 0.
  /// </summary>
  internal unsafe static int StringBufferGetState(std.string_buffer* self, int _Mode) {
    int state = 0;
    if ((_Mode & 1) == 0) {
      state = 4;
    }

    if ((_Mode & 2) == 0) {
      state = state | 2;
    }

    if ((_Mode & 8) != 0) {
      state = state | 8;
    }

    if ((_Mode & 4) != 0) {
      state = state | 16;
    }

    return state;
  }

  /// <summary>
  /// One less than the wide allocator's limit of 2147483647 elements.
  /// </summary>
  internal unsafe static uint WideStringMaxSize(std.wide_string* self) {
    return 2147483646U;
  }

  internal unsafe static char* WideAllocatorAllocate(std.wide_allocator* self, uint _Count) {
    return AllocateWideChars(
        _Count, 
        0);
  }

  internal unsafe static uint WideAllocatorMaxSize(std.wide_allocator* self) {
    return 2147483647U;
  }

  /// <summary>
  /// The destination is treated as a 260-byte buffer, and strcpy_s returns nonzero when the source
  /// plus its terminator does not fit.
  /// </summary>
  internal unsafe static int CopyPathBuffer(NativeArrays.PathBuffer* _Dest, sbyte* _Source) {
    return strcpy_s(
        (sbyte*)_Dest, 
        260U, 
        _Source);
  }

  /// <summary>
  /// Appends into a 1024-byte buffer, and strcat_s returns nonzero when the combined text and
  /// terminator would not fit.
  /// </summary>
  internal unsafe static int AppendMessageBuffer(NativeArrays.MessageBuffer* _Dest, sbyte* _Source) {
    return strcat_s(
        (sbyte*)_Dest, 
        1024U, 
        _Source);
  }

  /// <summary>
  /// These init and clear hooks for points, rects, sizes, draggable regions, screen info, times,
  /// page ranges and main args do nothing. Among the clear hooks, only the window-info one below
  /// releases anything, since it is the only struct here with an embedded string.
  /// </summary>
  internal unsafe static void PointInit(_cef_point_t* s) {
  }

  internal unsafe static void PointClear(_cef_point_t* s) {
  }

  internal unsafe static void RectInit(_cef_rect_t* s) {
  }

  internal unsafe static void RectClear(_cef_rect_t* s) {
  }

  internal unsafe static void SizeInit(_cef_size_t* s) {
  }

  internal unsafe static void SizeClear(_cef_size_t* s) {
  }

  internal unsafe static void DraggableRegionInit(_cef_draggable_region_t* s) {
  }

  internal unsafe static void DraggableRegionClear(_cef_draggable_region_t* s) {
  }

  internal unsafe static void ScreenInfoInit(_cef_screen_info_t* s) {
  }

  internal unsafe static void ScreenInfoClear(_cef_screen_info_t* s) {
  }

  internal unsafe static void TimeInit(_cef_time_t* s) {
  }

  internal unsafe static void TimeClear(_cef_time_t* s) {
  }

  internal unsafe static void PageRangeInit(_cef_page_range_t* s) {
  }

  internal unsafe static void PageRangeClear(_cef_page_range_t* s) {
  }

  internal unsafe static void MainArgsInit(_cef_main_args_t* s) {
  }

  internal unsafe static void MainArgsClear(_cef_main_args_t* s) {
  }

  /// <summary>
  /// Copies only the first word. The copy flag is not consulted because nothing else is copied.
  /// </summary>
  internal unsafe static void MainArgsSet(_cef_main_args_t* src, _cef_main_args_t* target, [MarshalAs(UnmanagedType.U1)] bool copy) {
    *(int*)target = *(int*)src;
  }

  internal unsafe static void WindowInfoInit(_cef_window_info_t* s) {
  }

  /// <summary>
  /// The string record starts 4 bytes into the window-info struct, and clearing it releases
  /// whatever text it holds.
  /// </summary>
  internal unsafe static void WindowInfoClear(_cef_window_info_t* s) {
    cef_string_utf16_clear((_cef_string_utf16_t*)((sbyte*)s + 4));
  }

  /// <summary>
  /// The first word and the ints at offsets 16 through 52 are copied raw. The string record at
  /// offset 4 is filled by cef_string_utf16_set using src's pointer (offset 4) and length (offset
  /// 8). With copy true the target gets its own characters; with copy false it may refer to src's.
  /// </summary>
  internal unsafe static void WindowInfoSet(_cef_window_info_t* src, _cef_window_info_t* target, [MarshalAs(UnmanagedType.U1)] bool copy) {
    *(int*)target = *(int*)src;
    cef_string_utf16_set(
        *(char**)((sbyte*)src + 4), 
        (uint)(*(int*)((sbyte*)src + 8)), 
        (_cef_string_utf16_t*)((sbyte*)target + 4), 
        copy ? 1 : 0);

    *(int*)((sbyte*)target + 16) = *(int*)((sbyte*)src + 16);
    *(int*)((sbyte*)target + 20) = *(int*)((sbyte*)src + 20);
    *(int*)((sbyte*)target + 24) = *(int*)((sbyte*)src + 24);
    *(int*)((sbyte*)target + 28) = *(int*)((sbyte*)src + 28);
    *(int*)((sbyte*)target + 32) = *(int*)((sbyte*)src + 32);
    *(int*)((sbyte*)target + 36) = *(int*)((sbyte*)src + 36);
    *(int*)((sbyte*)target + 40) = *(int*)((sbyte*)src + 40);
    *(int*)((sbyte*)target + 48) = *(int*)((sbyte*)src + 48);
    *(int*)((sbyte*)target + 44) = *(int*)((sbyte*)src + 44);
    *(int*)((sbyte*)target + 52) = *(int*)((sbyte*)src + 52);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool ApplyJavascriptMessage(RigJavascriptCallback* self, void* message) {
    int index;
    void* list;
    object[] arguments;
    int count;
    char* wideValue;
    sbyte* rawName = IGL_GetMessageName(message);

    bool boolValue;
    double doubleValue;
    int intValue;
    string stringValue;
    // The name is copied into a managed string before the native string is freed on the next line,
    // so the managed copy stays valid.
    string name = new string(rawName);

    IGL_FreeMessageString(rawName);

    // arguments stays null when there is no list or the list is empty, so OnMessage must accept a
    // null array.
    arguments = null;
    list = IGL_GetMessageArgumentList(message);

    if (list != null) {
      count = IGL_GetMessageListCount(list);

      if (count > 0) {
        arguments = new object[count];
        index = 0;
        if (0 != count) {
          do {
            // Each item is boxed according to its native type. A type outside bool, int, double
            // and string leaves that slot null rather than failing.
            switch (IGL_GetMessageListValueType(
                  list, 
                  index)) {
              case IGL_VALUE_TYPES.IGL_VT_BOOL:
                boolValue = IGL_GetMessageListBoolValue(
                    list, 
                    index);

                arguments[index] = boolValue;
                break;
              case IGL_VALUE_TYPES.IGL_VT_INT:
                intValue = IGL_GetMessageListIntValue(
                    list, 
                    index);

                arguments[index] = intValue;
                break;
              case IGL_VALUE_TYPES.IGL_VT_DOUBLE:
                doubleValue = IGL_GetMessageListDoubleValue(
                    list, 
                    index);

                arguments[index] = doubleValue;
                break;
              case IGL_VALUE_TYPES.IGL_VT_STRING:
                wideValue = IGL_GetMessageListStringValueW(
                    list, 
                    index);

                // The wide text is copied into a managed string before IGL_FreeMessageStringW
                // releases it.
                stringValue = new string(wideValue);

                arguments[index] = stringValue;
                IGL_FreeMessageStringW(wideValue);

                break;
            }

            index = index + 1;
          }

          while (index != count);
        }
      }

      // The list is freed once every item has been read. It must not be touched after this.
      IGL_FreeMessageListType(list);

    }

    // Unlike ApplyJavascriptJsonMessage, the callback runs even when the message has no argument
    // list.
    GetJavascriptCallback(
        (msclr.JavascriptCallbackRoot*)((sbyte*)self + 8))
      .OnMessage(
          name, 
          arguments);

    return true;
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal unsafe static msclr.JavascriptCallbackRoot* ConstructJavascriptRoot(msclr.JavascriptCallbackRoot* self, msclr.JavascriptCallbackRoot* other) {
    IntPtr otherPointer = new IntPtr(*(int*)other);
    IntPtr newPointer;
    GCHandle otherHandle = (GCHandle)otherPointer;

    newPointer = (IntPtr)GCHandle.Alloc(otherHandle.Target);

    *(void**)self = newPointer.ToPointer();
    return self;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal unsafe static void DestructJavascriptRoot(msclr.JavascriptCallbackRoot* self) {
    IntPtr pointer = new IntPtr(*(int*)self);
    GCHandle handle = (GCHandle)pointer;

    handle.Free();

    *(int*)self = 0;
  }

  [System.Security.SecuritySafeCritical]
  internal unsafe static ObvaNo.IRigJavascriptCallback GetJavascriptCallback(msclr.JavascriptCallbackRoot* self) {
    IntPtr pointer = new IntPtr(*(int*)self);
    GCHandle handle = (GCHandle)pointer;

    return (ObvaNo.IRigJavascriptCallback)handle.Target;
  }

  internal unsafe static void PointRelease(_cef_point_t* s) {
  }

  internal unsafe static void RectRelease(_cef_rect_t* s) {
  }

  internal unsafe static void SizeRelease(_cef_size_t* s) {
  }

  internal unsafe static void DraggableRegionRelease(_cef_draggable_region_t* s) {
  }

  /// <summary>
  /// The embedded screen-info struct begins 4 bytes into the wrapper. A null source stays null
  /// instead of becoming address 4, and the work is forwarded to the overload that takes the raw
  /// struct.
  /// </summary>
  internal unsafe static ScreenInfoStruct* ScreenInfoStructCopy(ScreenInfoStruct* self, ScreenInfoStruct* s) {
    ScreenInfoStruct* source;
    if (s != null) {
      source = (ScreenInfoStruct*)((sbyte*)s + 4);
    }
    else {
      source = null;
    }

    return ScreenInfoStructCopy(self, (_cef_screen_info_t*)source);
  }

  internal unsafe static void ScreenInfoRelease(_cef_screen_info_t* s) {
  }

  internal unsafe static void TimeRelease(_cef_time_t* s) {
  }

  internal unsafe static void PageRangeRelease(_cef_page_range_t* s) {
  }

  /// <summary>
  /// Copies the single word of main args from the struct embedded at offset 4 of s into the one
  /// embedded at offset 4 of self.
  /// </summary>
  internal unsafe static MainArgsStruct* MainArgsStructCopy(MainArgsStruct* self, MainArgsStruct* s) {
    MainArgsStruct* source;
    if (s != null) {
      source = (MainArgsStruct*)((sbyte*)s + 4);
    }
    else {
      source = null;
    }

    void* target;
    if (self != null) {
      target = (sbyte*)self + 4;
    }
    else {
      target = null;
    }

    *(int*)target = *(int*)source;
    return self;
  }

  internal unsafe static MainArgsStruct* MainArgsStructCopy(MainArgsStruct* self, _cef_main_args_t* s) {
    void* target;
    if (self != null) {
      target = (sbyte*)self + 4;
    }
    else {
      target = null;
    }

    *(int*)target = *(int*)s;
    return self;
  }

  internal unsafe static void MainArgsRelease(_cef_main_args_t* s) {
  }

  /// <summary>
  /// Both wrappers embed the window-info struct 4 bytes in. The copy always asks WindowInfoSet for
  /// its own copy of the string, so the copy and the source never share text.
  /// </summary>
  internal unsafe static WindowInfoStruct* WindowInfoStructCopy(WindowInfoStruct* self, WindowInfoStruct* s) {
    void* source;
    if (s != null) {
      source = (sbyte*)s + 4;
    }
    else {
      source = null;
    }

    WindowInfoStruct* target;
    if (self != null) {
      target = (WindowInfoStruct*)((sbyte*)self + 4);
    }
    else {
      target = null;
    }

    WindowInfoSet(
        (_cef_window_info_t*)source, 
        (_cef_window_info_t*)target, 
        true);

    return self;
  }

  internal unsafe static WindowInfoStruct* WindowInfoStructCopy(WindowInfoStruct* self, _cef_window_info_t* s) {
    WindowInfoStruct* target;
    if (self != null) {
      target = (WindowInfoStruct*)((sbyte*)self + 4);
    }
    else {
      target = null;
    }

    WindowInfoSet(
        s, 
        (_cef_window_info_t*)target, 
        true);

    return self;
  }

  /// <summary>
  /// Same release as WindowInfoClear: empties the string record at offset 4.
  /// </summary>
  internal unsafe static void WindowInfoRelease(_cef_window_info_t* s) {
    cef_string_utf16_clear((_cef_string_utf16_t*)((sbyte*)s + 4));
  }

  internal unsafe static void MainArgsStructSet(MainArgsStruct* self, _cef_main_args_t* source, [MarshalAs(UnmanagedType.U1)] bool copy) {
    void* target;
    if (self != null) {
      target = (sbyte*)self + 4;
    }
    else {
      target = null;
    }

    *(int*)target = *(int*)source;
  }

  /// <summary>
  /// Unlike the copy helpers, this one passes the caller's copy flag through to WindowInfoSet.
  /// </summary>
  internal unsafe static void WindowInfoStructSet(WindowInfoStruct* self, _cef_window_info_t* source, [MarshalAs(UnmanagedType.U1)] bool copy) {
    WindowInfoStruct* target;
    if (self != null) {
      target = (WindowInfoStruct*)((sbyte*)self + 4);
    }
    else {
      target = null;
    }

    WindowInfoSet(
        source, 
        (_cef_window_info_t*)target, 
        copy);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool ApplyJavascriptJsonMessage(RigJavascriptJsonCallback* self, void* message) {
    void* list;
    char* secondValue;
    char* firstValue;
    int count;
    string secondJson;
    string firstJson;
    sbyte* rawName = IGL_GetMessageName(message);

    string name = new string(rawName);

    IGL_FreeMessageString(rawName);

    list = IGL_GetMessageArgumentList(message);

    if (list != null) {
      firstJson = null;
      secondJson = null;
      count = IGL_GetMessageListCount(list);

      if (count > 0
            && IGL_GetMessageListValueType(
                list, 
                0)
            == IGL_VALUE_TYPES.IGL_VT_STRING) {
        firstValue = IGL_GetMessageListStringValueW(
            list, 
            0);

        // Copied into a managed string before the native text is freed.
        firstJson = new string(firstValue);

        IGL_FreeMessageStringW(firstValue);

      }

      if (count > 1
            && IGL_GetMessageListValueType(
                list, 
                1)
            == IGL_VALUE_TYPES.IGL_VT_STRING) {
        secondValue = IGL_GetMessageListStringValueW(
            list, 
            1);

        secondJson = new string(secondValue);

        IGL_FreeMessageStringW(secondValue);

      }

      // The list is freed before the managed callback runs, which is fine because both JSON values
      // are already managed strings.
      IGL_FreeMessageListType(list);

      GetJavascriptCallback(
          (msclr.JavascriptCallbackRoot*)((sbyte*)self + 8))
        .OnJsonMessage(
            name, 
            firstJson, 
            secondJson);

    }

    return true;
  }

  /// <summary>
  /// Counts 16-bit units up to the first zero. For example, "hi" followed by a zero gives 2, and an
  /// empty string gives 0 without stepping past the terminator.
  /// </summary>
  internal unsafe static uint WideLength(char* _First) {
    char* end = _First;
    if ((*(short*)_First != 0)) {
      do {
        end = (char*)((sbyte*)end + 2);
      }

      while ((*(short*)end != 0));
    }

    return (uint)(int)(((sbyte*)end - (sbyte*)_First) >> 1);
  }

  /// <summary>
  /// Narrow counterpart of MoveWide: the count is already in bytes, so no shift is needed.
  /// </summary>
  internal unsafe static sbyte* MoveNarrow(sbyte* _First1, sbyte* _First2, uint _Count) {
    return (sbyte*)memmove(
        _First1, 
        _First2, 
        _Count);
  }

  internal unsafe static void AssignNarrow(sbyte* _Left, sbyte* _Right) {
    *_Left = *_Right;
  }

  internal unsafe static RigUtil* RigUtilConstruct(RigUtil* self) {
    return self;
  }

  /// <summary>
  /// Starts from dpi / 96, then shrinks the scale so that a 1280 by 700 layout fits within 98% of
  /// the monitor width and the full monitor height. For example, at 144 dpi on 1920 by 1080: the
  /// scale is 1.5, but 1920 is more than 1881.6, so it becomes 1.47; 700 × 1.47 is 1029, which fits
  /// the height.
  /// </summary>
  internal static double ComputeScale(uint dpi, int monitorX, int monitorY) {
    double scale = dpi / 96.0;

    double maxWidth = monitorX * 0.98;

    if (scale * 1280.0 > maxWidth) {
      scale = maxWidth / 1280.0;
    }

    double maxHeight = monitorY;

    if (scale * 700.0 > maxHeight) {
      scale = maxHeight / 700.0;
    }

    return scale;
  }

  /// <summary>
  /// Returns the base-1.2 logarithm, so each step of 1 multiplies the scale by 1.2. A scale of 1.0
  /// gives 0 and a scale of 1.44 gives 2.
  /// </summary>
  internal static double ScaleToZoomLevel(double scale) {
    return System.Math.Log(
        scale, 
        1.2);
  }

  /// <summary>
  /// Narrow-string layout mirrors the wide one: it stays in place while the capacity at offset 20
  /// is below 16, with room for 15 characters and a terminator. Self is reset to empty before the
  /// move-style assign below.
  /// </summary>
  internal unsafe static std.narrow_string* NarrowStringConstruct(std.narrow_string* self, std.narrow_string* _Right) {
    *(int*)((sbyte*)self + 20) = 15;
    *(int*)((sbyte*)self + 16) = 0;
    *(sbyte*)self = 0;
    NarrowStringAssign(self, _Right);

    return self;
  }

  /// <summary>
  /// Frees the heap block when the capacity is 16 or more, then returns to the empty in-place form
  /// with capacity 15.
  /// </summary>
  internal unsafe static void NarrowStringTidy(std.narrow_string* self) {
    if (16U <= (uint)(*(int*)((sbyte*)self + 20))) {
      delete(*(void**)self);
    }

    *(int*)((sbyte*)self + 20) = 15;
    *(int*)((sbyte*)self + 16) = 0;
    *(sbyte*)self = 0;
  }

  /// <summary>
  /// Counts _Ptr's characters up to the zero terminator the same way WideLength does, then assigns
  /// exactly that many. The terminator is not included in the count.
  /// </summary>
  internal unsafe static std.wide_string* WideStringConstruct(std.wide_string* self, char* _Ptr) {
    *(int*)((sbyte*)self + 20) = 7;
    *(int*)((sbyte*)self + 16) = 0;
    *(short*)self = 0;
    char* end = _Ptr;
    if ((*(short*)_Ptr != 0)) {
      do {
        end = (char*)((sbyte*)end + 2);
      }

      while ((*(short*)end != 0));
    }

    uint length = (uint)(int)(((sbyte*)end - (sbyte*)_Ptr) >> 1);
    WideStringAssign(
        self, 
        _Ptr, 
        length);

    return self;
  }

  /// <summary>
  /// Uses the two-argument assign, which takes over _Right's contents and leaves _Right empty,
  /// instead of copying them.
  /// </summary>
  internal unsafe static std.wide_string* WideStringMoveConstruct(std.wide_string* self, std.wide_string* _Right) {
    *(int*)((sbyte*)self + 20) = 7;
    *(int*)((sbyte*)self + 16) = 0;
    *(short*)self = 0;
    WideStringAssign(
        self, 
        _Right);

    return self;
  }

  /// <summary>
  /// Move assignment. Self's own heap block is freed first. A short _Right is byte-copied along
  /// with its terminator: for "abc" that is 4 bytes. A long _Right hands over its heap pointer and
  /// its slot is zeroed, so only self frees the block. In both cases _Right ends up empty with
  /// capacity 15.
  /// </summary>
  internal unsafe static std.narrow_string* NarrowStringAssign(std.narrow_string* self, std.narrow_string* _Right) {
    // Self-assignment is skipped entirely. Otherwise self's block would be freed while it is still
    // _Right's data.
    if ((self != _Right)) {
      if (16U <= (uint)(*(int*)((sbyte*)self + 20))) {
        delete(*(void**)self);
      }

      *(int*)((sbyte*)self + 20) = 15;
      *(int*)((sbyte*)self + 16) = 0;
      *(sbyte*)self = 0;
      if ((uint)(*(int*)((sbyte*)_Right + 20)) < 16U) {
        memmove(
            self, 
            _Right, 
            (uint)(*(int*)((sbyte*)_Right + 16) + 1));

      }
      else {
        *(int*)self = *(int*)_Right;
        *(int*)_Right = 0;
      }

      *(int*)((sbyte*)self + 16) = *(int*)((sbyte*)_Right + 16);
      *(int*)((sbyte*)self + 20) = *(int*)((sbyte*)_Right + 20);
      *(int*)((sbyte*)_Right + 20) = 15;
      *(int*)((sbyte*)_Right + 16) = 0;
      *(sbyte*)_Right = 0;
    }

    return self;
  }

  internal unsafe static uint NarrowStringSize(std.narrow_string* self) {
    return (uint)(*(int*)((sbyte*)self + 16));
  }

  internal unsafe static std.char_allocator_wrapper* CharAllocatorWrapperConstruct(std.char_allocator_wrapper* self, std.char_allocator* _Al) {
    return self;
  }

  internal unsafe static void CharAllocatorWrapperDestruct(std.char_allocator_wrapper* self) {
  }

  /// <summary>
  /// Wide form of the move assignment. A short _Right copies length × 2 + 2 bytes, including the
  /// terminator: "ab" moves 6 bytes. A long _Right hands its pointer over, and _Right always ends
  /// up empty with capacity 7.
  /// </summary>
  internal unsafe static std.wide_string* WideStringAssign(std.wide_string* self, std.wide_string* _Right) {
    if ((self != _Right)) {
      if (8U <= (uint)(*(int*)((sbyte*)self + 20))) {
        delete(*(void**)self);
      }

      *(int*)((sbyte*)self + 20) = 7;
      *(int*)((sbyte*)self + 16) = 0;
      *(short*)self = 0;
      if ((uint)(*(int*)((sbyte*)_Right + 20)) < 8U) {
        memmove(
            self, 
            _Right, 
            (uint)(*(int*)((sbyte*)_Right + 16) * 2 + 2));

      }
      else {
        *(int*)self = *(int*)_Right;
        *(int*)_Right = 0;
      }

      *(int*)((sbyte*)self + 16) = *(int*)((sbyte*)_Right + 16);
      *(int*)((sbyte*)self + 20) = *(int*)((sbyte*)_Right + 20);
      *(int*)((sbyte*)_Right + 20) = 7;
      *(int*)((sbyte*)_Right + 16) = 0;
      *(short*)_Right = 0;
    }

    return self;
  }

  internal unsafe static std.wide_string* WideStringAssign(std.wide_string* self, char* _Ptr) {
    char* end = _Ptr;
    if ((*(short*)_Ptr != 0)) {
      do {
        end = (char*)((sbyte*)end + 2);
      }

      while ((*(short*)end != 0));
    }

    uint length = (uint)(int)(((sbyte*)end - (sbyte*)_Ptr) >> 1);
    return WideStringAssign(
        self, 
        _Ptr, 
        length);
  }

  internal unsafe static std.wide_allocator* WideAllocatorConstruct(std.wide_allocator* self) {
    return self;
  }

  /// <summary>
  /// Copy-style assignment through the four-argument overload: it asks for everything from position
  /// 0 by passing the largest count, and _Right is left as it was.
  /// </summary>
  internal unsafe static std.narrow_string* NarrowStringCopyAssign(std.narrow_string* self, std.narrow_string* _Right) {
    return NarrowStringAssign(
        self, 
        _Right, 
        0U, 
        uint.MaxValue);
  }

  internal unsafe static std.char_allocator* GetCharAllocator(std.narrow_string* self, std.char_allocator* result) {
    return result;
  }

  internal unsafe static std.wide_string* WideStringCopyAssign(std.wide_string* self, std.wide_string* _Right) {
    return WideStringAssign(
        self, 
        _Right, 
        0U, 
        uint.MaxValue);
  }

  internal unsafe static std.wide_allocator* GetWideAllocator(std.wide_string* self, std.wide_allocator* result) {
    return result;
  }

  internal unsafe static std.narrow_string* NarrowStringAssignCopy(std.narrow_string* self, std.narrow_string* _Right) {
    return NarrowStringAssign(
        self, 
        _Right, 
        0U, 
        uint.MaxValue);
  }

  internal unsafe static std.wide_string* WideStringAssignCopy(std.wide_string* self, std.wide_string* _Right) {
    return WideStringAssign(
        self, 
        _Right, 
        0U, 
        uint.MaxValue);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool WideStringInside(std.wide_string* self, char* _Ptr) {
    if (_Ptr != null) {
      char* last, first;
      uint capacity = (uint)(*(int*)((sbyte*)self + 20));
      if (8U <= capacity) {
        first = *(char**)self;
      }
      else {
        first = (char*)self;
      }

      if (_Ptr >= first) {
        if (8U <= capacity) {
          last = *(char**)self;
        }
        else {
          last = (char*)self;
        }

        if ((sbyte*)last + *(int*)((sbyte*)self + 16) * 2 > (sbyte*)_Ptr) {
          return true;
        }
      }
    }

    return false;
  }

  /// <summary>
  /// One less than the char allocator's limit of uint.MaxValue.
  /// </summary>
  internal unsafe static uint NarrowStringMaxSize(std.narrow_string* self) {
    return 4294967294U;
  }

  internal unsafe static uint CharAllocatorMaxSize(std.char_allocator* self) {
    return uint.MaxValue;
  }

  /// <summary>
  /// Treats _First as a count and _Last as the character to repeat. For example, 3 and 'x' build
  /// "xxx".
  /// </summary>
  internal unsafe static std.narrow_string* NarrowStringConstructRange(std.narrow_string* self, int _First, int _Last) {
    *(int*)((sbyte*)self + 20) = 15;
    *(int*)((sbyte*)self + 16) = 0;
    *(sbyte*)self = 0;
    NarrowStringAssign(
        self, 
        (uint)_First, 
        (sbyte)_Last);

    return self;
  }

  internal unsafe static std.char_allocator* ForwardCharAllocator(std.char_allocator* _Arg) {
    return _Arg;
  }

  internal unsafe static std.narrow_string* ForwardNarrowString(std.narrow_string* _Arg) {
    return _Arg;
  }

  internal unsafe static std.wide_allocator* ForwardWideAllocator(std.wide_allocator* _Arg) {
    return _Arg;
  }

  internal unsafe static std.wide_string* ForwardWideString(std.wide_string* _Arg) {
    return _Arg;
  }

  /// <summary>
  /// Allocators of these types hold no state, so any two compare equal and never unequal.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool CharAllocatorNotEqual(std.char_allocator* _Left, std.char_allocator* _Right) {
    return false;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool WideAllocatorNotEqual(std.wide_allocator* _Left, std.wide_allocator* _Right) {
    return false;
  }

  internal unsafe static std._Int_iterator_tag IteratorCategory(int* self) {
    std._Int_iterator_tag tag = default(std._Int_iterator_tag);     
    return tag; 
  }

  /// <summary>
  /// Builds the string from a count and a character, the same path NarrowStringConstructRange
  /// takes. The tag argument only selects this overload.
  /// </summary>
  internal unsafe static void NarrowStringConstructInt(std.narrow_string* self, int _Count, int _Ch, std._Int_iterator_tag __unnamed002) {
    NarrowStringAssign(
        self, 
        (uint)_Count, 
        (sbyte)_Ch);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool CharAllocatorEqual(std.char_allocator* self, std.char_allocator* other) {
    return true;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool WideAllocatorEqual(std.wide_allocator* self, std.wide_allocator* other) {
    return true;
  }

  /// <summary>
  /// Pins nothing; it allocates a normal GCHandle so native memory can hold a reference that keeps
  /// t alive until DestructCallbacksRoot frees it.
  /// </summary>
  internal unsafe static msclr.WrapperCallbacksRoot* ConstructCallbacksRoot(msclr.WrapperCallbacksRoot* self, ObvaNo.IRigWrapperCallbacks t) {
    IntPtr pointer = (IntPtr)GCHandle.Alloc((object)t);

    *(void**)self = pointer.ToPointer();
    return self;
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal unsafe static msclr.WrapperCallbacksRoot* ConstructCallbacksRoot(msclr.WrapperCallbacksRoot* self, msclr.WrapperCallbacksRoot* other) {
    IntPtr otherPointer = new IntPtr(*(int*)other);
    IntPtr newPointer;
    GCHandle otherHandle = (GCHandle)otherPointer;

    newPointer = (IntPtr)GCHandle.Alloc(otherHandle.Target);

    *(void**)self = newPointer.ToPointer();
    return self;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal unsafe static void DestructCallbacksRoot(msclr.WrapperCallbacksRoot* self) {
    IntPtr pointer = new IntPtr(*(int*)self);
    GCHandle handle = (GCHandle)pointer;

    handle.Free();

    *(int*)self = 0;
  }

  internal unsafe static msclr.JavascriptCallbackRoot* ConstructJavascriptRoot(msclr.JavascriptCallbackRoot* self, ObvaNo.IRigJavascriptCallback t) {
    IntPtr pointer = (IntPtr)GCHandle.Alloc((object)t);

    *(void**)self = pointer.ToPointer();
    return self;
  }

  /// <summary>
  /// Reports version 12 of the callback table to the native side.
  /// </summary>
  internal unsafe static int CallbacksVersion(IIGL_Callbacks* self) {
    return 12;
  }

  /// <summary>
  /// Default handlers that ignore their event. The ones that return a value report false or 0.
  /// </summary>
  internal unsafe static void OnBrowserCreatedDefault(IIGL_Callbacks* self, HWND__* hWnd, CefBrowser* browser, [MarshalAs(UnmanagedType.U1)] bool inGameState) {
  }

  internal unsafe static void OnHotkeyDefault(IIGL_Callbacks* self, HWND__* hWnd, int id, int mods, int vkey) {
  }

  internal unsafe static void OnTouchDefault(IIGL_Callbacks* self, HWND__* hWnd, uint ContactId, int LastX, int LastY, uint Events) {
  }

  /// <summary>
  /// Leaves consumed false and returns 0.
  /// </summary>
  internal unsafe static int OnWindowMessageDefault(IIGL_Callbacks* self, HWND__* hWnd, uint msg, uint wParam, int lParam, bool* consumed) {
    *(sbyte*)consumed = 0;
    return 0;
  }

  internal unsafe static void OnKeyPressedDefault(IIGL_Callbacks* self, HWND__* hWnd, uint nMsg, ushort usVKey) {
  }

  internal unsafe static void OnMouseButtonDefault(IIGL_Callbacks* self, HWND__* hWnd, ushort usButton, ushort usState) {
  }

  internal unsafe static void OnServerStartingDefault(IIGL_Callbacks* self, HWND__* hWnd) {
  }

  internal unsafe static void OnServerShuttingDownDefault(IIGL_Callbacks* self, HWND__* hWnd, [MarshalAs(UnmanagedType.U1)] bool bySetup) {
  }

  internal unsafe static void OnServerHeartbeatDefault(IIGL_Callbacks* self, HWND__* hWnd, uint tick) {
  }

  internal unsafe static void OnLoadingStateChangeDefault(IIGL_Callbacks* self, CefBrowser* browser, [MarshalAs(UnmanagedType.U1)] bool isLoading, [MarshalAs(UnmanagedType.U1)] bool canGoBack, [MarshalAs(UnmanagedType.U1)] bool canGoForward) {
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool OnCloseRequestedDefault(IIGL_Callbacks* self, HWND__* hWnd) {
    return false;
  }

  internal unsafe static void OnDestroyedDefault(IIGL_Callbacks* self, HWND__* hWnd) {
  }

  internal unsafe static void OnOverlayInputModeDefault(IIGL_Callbacks* self, HWND__* hWnd, [MarshalAs(UnmanagedType.U1)] bool enabled) {
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool OnBeforeNavigateDefault(IIGL_Callbacks* self, CefStringValue* target_url) {
    return false;
  }

  internal unsafe static void OnAddressChangeDefault(IIGL_Callbacks* self, CefBrowser* browser, CefFrame* frame, CefStringValue* url) {
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool OnConsoleMessageDefault(IIGL_Callbacks* self, CefBrowser* browser, CefStringValue* message, CefStringValue* source, int line) {
    return false;
  }

  internal unsafe static void OnStatusMessageDefault(IIGL_Callbacks* self, CefBrowser* browser, CefStringValue* value) {
  }

  internal unsafe static void OnTitleChangeDefault(IIGL_Callbacks* self, CefBrowser* browser, CefStringValue* title) {
  }

  internal unsafe static void OnLoadEndDefault(IIGL_Callbacks* self, CefBrowser* browser, CefFrame* frame, int httpStatusCode) {
  }

  internal unsafe static void OnLoadErrorDefault(IIGL_Callbacks* self, CefBrowser* browser, CefFrame* frame, cef_errorcode_t errorCode, CefStringValue* errorText, CefStringValue* failedUrl) {
  }

  internal unsafe static void OnLoadStartDefault(IIGL_Callbacks* self, CefBrowser* browser, CefFrame* frame) {
  }

  internal unsafe static void OnInGameStateChangeDefault(IIGL_Callbacks* self, HWND__* hWnd, CefBrowser* browser, [MarshalAs(UnmanagedType.U1)] bool inGameState, HWND__* hGameWindow) {
  }

  internal unsafe static void OnFpsDefault(IIGL_Callbacks* self, HWND__* hWnd, uint fps) {
  }

  internal unsafe static void OnRawInputDefault(IIGL_Callbacks* self, HWND__* hWnd, tagRAWINPUT* prawInput) {
  }

  internal unsafe static void OnPositionChangedDefault(IIGL_Callbacks* self, HWND__* hWnd, int x, int y) {
  }

  internal unsafe static void OnTopWindowChangeDefault(IIGL_Callbacks* self, HWND__* hWnd, [MarshalAs(UnmanagedType.U1)] bool enabled, HWND__* hWndTop) {
  }

  /// <summary>
  /// Bridges from the native callback table to the managed IRigWrapperCallbacks, whose GCHandle
  /// sits 4 bytes into RigCallbacks. Native details such as window handles and frames are dropped,
  /// and only event data is forwarded. Browser creation is not forwarded.
  /// </summary>
  internal unsafe static void RigOnBrowserCreated(RigCallbacks* self, HWND__* hWnd, CefBrowser* browser, [MarshalAs(UnmanagedType.U1)] bool inGameState) {
  }

  internal unsafe static void RigOnHotkey(RigCallbacks* self, HWND__* hWnd, int id, int mods, int vkey) {
    GetWrapperCallbacks(
        (msclr.WrapperCallbacksRoot*)((sbyte*)self + 4))
      .OnHotkeyNotification(
          id, 
          mods, 
          vkey);
  }

  internal unsafe static void RigOnTouch(RigCallbacks* self, HWND__* hWnd, uint ContactId, int LastX, int LastY, uint Events) {
    GetWrapperCallbacks(
        (msclr.WrapperCallbacksRoot*)((sbyte*)self + 4))
      .OnTouch(
          ContactId, 
          LastX, 
          LastY, 
          Events);
  }

  internal unsafe static void RigOnKeyPressed(RigCallbacks* self, HWND__* hWnd, uint nMsg, ushort usVKey) {
    GetWrapperCallbacks(
        (msclr.WrapperCallbacksRoot*)((sbyte*)self + 4))
      .OnKeyPressed(
          nMsg, 
          usVKey);
  }

  internal unsafe static void RigOnMouseButton(RigCallbacks* self, HWND__* hWnd, ushort usButton, ushort usState) {
    GetWrapperCallbacks(
        (msclr.WrapperCallbacksRoot*)((sbyte*)self + 4))
      .OnMouseButtonPressed(
          usButton, 
          usState);
  }

  internal unsafe static void RigOnOverlayInputMode(RigCallbacks* self, HWND__* hWnd, [MarshalAs(UnmanagedType.U1)] bool enabled) {
    GetWrapperCallbacks(
        (msclr.WrapperCallbacksRoot*)((sbyte*)self + 4))
      .OnOIMStateChange(enabled);
  }

  internal unsafe static void RigOnServerStarting(RigCallbacks* self, HWND__* hWnd) {
    GetWrapperCallbacks(
        (msclr.WrapperCallbacksRoot*)((sbyte*)self + 4))
      .OnServerStarting();
  }

  internal unsafe static void RigOnServerShuttingDown(RigCallbacks* self, HWND__* hWnd, [MarshalAs(UnmanagedType.U1)] bool bySetup) {
    GetWrapperCallbacks(
        (msclr.WrapperCallbacksRoot*)((sbyte*)self + 4))
      .OnServerShuttingDown(bySetup);
  }

  internal unsafe static void RigOnServerHeartbeat(RigCallbacks* self, HWND__* hWnd, uint tick) {
    GetWrapperCallbacks(
        (msclr.WrapperCallbacksRoot*)((sbyte*)self + 4))
      .OnServerHeartbeat(tick);
  }

  /// <summary>
  /// The only bridge that passes a native pointer, the browser, on to managed code.
  /// </summary>
  internal unsafe static void RigOnLoadingStateChange(RigCallbacks* self, CefBrowser* browser, [MarshalAs(UnmanagedType.U1)] bool isLoading, [MarshalAs(UnmanagedType.U1)] bool canGoBack, [MarshalAs(UnmanagedType.U1)] bool canGoForward) {
    GetWrapperCallbacks(
        (msclr.WrapperCallbacksRoot*)((sbyte*)self + 4))
      .OnLoadingStateChange(
          browser, 
          isLoading, 
          canGoBack, 
          canGoForward);
  }

  /// <summary>
  /// Only the HTTP status code reaches managed code. The browser and frame are dropped.
  /// </summary>
  internal unsafe static void RigOnLoadEnd(RigCallbacks* self, CefBrowser* browser, CefFrame* frame, int httpStatusCode) {
    GetWrapperCallbacks(
        (msclr.WrapperCallbacksRoot*)((sbyte*)self + 4))
      .OnLoadEnd(httpStatusCode);
  }

  internal unsafe static void RigOnLoadStart(RigCallbacks* self, CefBrowser* browser, CefFrame* frame) {
    GetWrapperCallbacks(
        (msclr.WrapperCallbacksRoot*)((sbyte*)self + 4))
      .OnLoadStart();
  }

  internal unsafe static void RigOnInGameStateChange(RigCallbacks* self, HWND__* hWnd, CefBrowser* browser, [MarshalAs(UnmanagedType.U1)] bool inGameState, HWND__* hGameWindow) {
    GetWrapperCallbacks(
        (msclr.WrapperCallbacksRoot*)((sbyte*)self + 4))
      .OnInGameStateChange(inGameState);
  }

  internal unsafe static void RigOnPositionChanged(RigCallbacks* self, HWND__* hWnd, int x, int y) {
    GetWrapperCallbacks(
        (msclr.WrapperCallbacksRoot*)((sbyte*)self + 4))
      .OnNotifyPositionChanged(
          x, 
          y);
  }

  /// <summary>
  /// The bounds are stored in the order minX, maxX, minY, maxY at offsets 12 to 24, not in argument
  /// order. Code reading them back must use the same offsets.
  /// </summary>
  internal unsafe static void RigSetBounds(RigCallbacks* self, int minX, int minY, int maxX, int maxY) {
    *(int*)((sbyte*)self + 12) = minX;
    *(int*)((sbyte*)self + 20) = minY;
    *(int*)((sbyte*)self + 16) = maxX;
    *(int*)((sbyte*)self + 24) = maxY;
  }

  internal unsafe static std.narrow_string* NarrowStringConstruct(std.narrow_string* self) {
    *(int*)((sbyte*)self + 20) = 15;
    *(int*)((sbyte*)self + 16) = 0;
    *(sbyte*)self = 0;
    return self;
  }

  /// <summary>
  /// Resets self to empty and then copies exactly _Count bytes from _Ptr, so the source need not be
  /// zero-terminated.
  /// </summary>
  internal unsafe static std.narrow_string* NarrowStringConstruct(std.narrow_string* self, sbyte* _Ptr, uint _Count) {
    *(int*)((sbyte*)self + 20) = 15;
    *(int*)((sbyte*)self + 16) = 0;
    *(sbyte*)self = 0;
    NarrowStringAssign(
        self, 
        _Ptr, 
        _Count);

    return self;
  }

  /// <summary>
  /// Move assignment: forwards to the two-argument NarrowStringAssign, which empties _Right.
  /// </summary>
  internal unsafe static std.narrow_string* NarrowStringMoveAssign(std.narrow_string* self, std.narrow_string* _Right) {
    return NarrowStringAssign(
        self, 
        _Right);
  }

  [System.Security.SecuritySafeCritical]
  internal unsafe static ObvaNo.IRigWrapperCallbacks GetWrapperCallbacks(msclr.WrapperCallbacksRoot* self) {
    IntPtr pointer = new IntPtr(*(int*)self);
    GCHandle handle = (GCHandle)pointer;

    return (ObvaNo.IRigWrapperCallbacks)handle.Target;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal unsafe static bool NarrowStringInside(std.narrow_string* self, sbyte* _Ptr) {
    if (_Ptr != null) {
      sbyte* last, first;
      uint capacity = (uint)(*(int*)((sbyte*)self + 20));
      if (16U <= capacity) {
        first = *(sbyte**)self;
      }
      else {
        first = (sbyte*)self;
      }

      if (_Ptr >= first) {
        if (16U <= capacity) {
          last = *(sbyte**)self;
        }
        else {
          last = (sbyte*)self;
        }

        if (last + *(int*)((sbyte*)self + 16) > _Ptr) {
          return true;
        }
      }
    }

    return false;
  }

  /// <summary>
  /// The host pointer is the first word of the reference.
  /// </summary>
  internal unsafe static CefBrowserHost* GetBrowserHost(BrowserHostRef* self) {
    return *(CefBrowserHost**)self;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool HasDllMainReason() {
    int result;
    if ((__native_dllmain_reason
          ==uint.MaxValue)) {
      result = 0;
    }
    else {
      result = 1;
    }

    return (byte)result != 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsProcessAttach() {
    return (byte)(__native_dllmain_reason
          ==1U ? 1 : 0) != 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsProcessDetach() {
    return (byte)(__native_dllmain_reason
          ==0U ? 1 : 0) != 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool HasVcclritReason() {
    int result;
    if ((__native_vcclrit_reason
          ==uint.MaxValue)) {
      result = 0;
    }
    else {
      result = 1;
    }

    return (byte)result != 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool CanRunManagedCode() {
    int hasDllMainReason;
    if ((__native_dllmain_reason
          ==uint.MaxValue)) {
      hasDllMainReason = 0;
    }
    else {
      hasDllMainReason = 1;
    }

    if ((byte)hasDllMainReason == 0) {
      return true;
    }

    int hasVcclritReason;
    if ((__native_vcclrit_reason
          ==uint.MaxValue)) {
      hasVcclritReason = 0;
    }
    else {
      hasVcclritReason = 1;
    }

    if ((byte)hasVcclritReason != 0) {
      return true;
    }

    int result;
    if ((byte)(__native_dllmain_reason
          ==1U ? 1 : 0) == 0
          && (byte)(__native_dllmain_reason
          ==0U ? 1 : 0) == 0) {
      result = 1;
    }
    else {
      result = 0;
    }

    return (byte)result != 0;

  }

  /// <summary>
  /// Used when cleanup itself throws after a load failure: both the original exception and the
  /// nested one are carried in the thrown exception.
  /// </summary>
  internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException) {
    throw new ModuleSupport.ModuleLoadExceptionHandlerException(
        "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n",
        innerException,
        nestedException);
  }

  internal static void ThrowModuleLoadException(string errorMessage) {
    throw new ModuleSupport.ModuleLoadException(errorMessage);
  }

  internal static void ThrowModuleLoadException(string errorMessage, Exception innerException) {
    throw new ModuleSupport.ModuleLoadException(errorMessage, innerException);
  }

  /// <summary>
  /// Hooks a handler into the module uninitializer, which InitializeUninitializer uses to run
  /// DomainUnload.
  /// </summary>
  internal static void RegisterModuleUninitializer(EventHandler handler) {
    ModuleSupport.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
  }

  [System.Security.SecuritySafeCritical]
  internal unsafe static Guid ToGuid(_GUID* guid) {
    Guid result = new Guid((uint)(*(int*)guid), *(ushort*)((sbyte*)guid + 4), *(ushort*)((sbyte*)guid + 6), *(byte*)((sbyte*)guid + 8), *(byte*)((sbyte*)guid + 9), *(byte*)((sbyte*)guid + 10), *(byte*)((sbyte*)guid + 11), *(byte*)((sbyte*)guid + 12), *(byte*)((sbyte*)guid + 13), *(byte*)((sbyte*)guid + 14), *(byte*)((sbyte*)guid + 15));
    return result;
  }

  [System.Security.SecuritySafeCritical]
  internal unsafe static int KeepAliveCookie(void* cookie) {
    GC.KeepAlive((object)int.MaxValue);

    return 0;
  }

  [System.Security.SecuritySafeCritical]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool NeedsInitialization() {
    int result;
    if (NeedsAppDomainInit() && !appDomainInitialized 
          || NeedsProcessInit() && !processInitialized 
          && __native_startup_state == __enative_startup_state.__uninitialized) {
      result = 1;
    }
    else {
      result = 0;
    }

    return (byte)result != 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsNativeLoaded() {
    return nativeLoaded;
  }

  internal static void ResetInitialized() {
    initialized = 0;
  }

  internal static void ResetUnloadStarted() {
    unloadStarted = 0;
  }

  internal static void ResetNativeInitialized() {
    nativeInitialized = false;
  }

  internal static void ResetProcessInitState() {
    processInitState = ModuleSupport.Progress.State.Uninitialized;
  }

  internal static void ResetNativeInitState() {
    nativeInitState = ModuleSupport.Progress.State.Uninitialized;
  }

  internal static void ResetAppDomainInitState() {
    appDomainInitState = ModuleSupport.Progress.State.Uninitialized;
  }

  internal static void ResetVtablesInitState() {
    vtablesInitState = ModuleSupport.Progress.State.Uninitialized;
  }

  [System.Security.SecurityCritical]
  internal unsafe static void InitializeDefaultAppDomain(ModuleSupport.LanguageSupport* self) {
    SetErrorMessage(
        (GcStringRoot*)self, 
        "The C++ module failed to load while attempting to initialize the default appdomain.\n");

    InitializeDefaultDomainCore();

  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal unsafe static void InitializeUninitializer(ModuleSupport.LanguageSupport* self) {
    SetErrorMessage(
        (GcStringRoot*)self, 
        "The C++ module failed to load during registration for the unload events.\n");

    RegisterModuleUninitializer(
        new EventHandler(DomainUnload));

  }

  [System.Security.SecurityCritical]
  internal static void RunAppExitCallback() {
    _app_exit_callback();

  }

  [System.Security.SecurityCritical]
  internal unsafe static int ExitDomainCallback(void* cookie) {
    _exit_callback();

    appDomainInitialized = false;

    if (nativeStarted) {
      _cexit();

      __native_startup_state = __enative_startup_state.__uninitialized;
      nativeStarted = false;
    }

    processInitialized = false;

    return 0;
  }

  [System.Runtime.ConstrainedExecution.PrePrepareMethod]
  [System.Security.SecurityCritical]
  [System.Runtime.ConstrainedExecution.ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  internal static void DomainUnload(Object source, EventArgs arguments) {
    // Acts only after initialization has completed. The exchange makes exactly one caller do the
    // work, because every later call sees 1 and returns.
    if (initialized != 0
          && Interlocked.Exchange(
            ref unloadStarted, 
            1) == 0) {
      // The decrement is atomic, so exactly one caller sees zero and shuts the domain down. Exit
      // callbacks run for every domain before that check.
      bool lastDomain = Interlocked.Decrement(
          ref appDomainCount) == 0;

      RunAppExitCallback();

      if (lastDomain) {
        ShutdownDomain();
      }
    }
  }

  [System.Runtime.ConstrainedExecution.ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal unsafe static void Cleanup(ModuleSupport.LanguageSupport* self, Exception innerException) {
    // Undoes Initialize's domain count after a load failure. If the undo throws, the original and
    // the new exceptions are rethrown together so neither is lost.
    try {
      bool lastDomain = (byte)(Interlocked.Decrement(
                ref appDomainCount)
              == 0 ? 1 : 0) != 0;
      RunAppExitCallback();

      if (lastDomain) {
        ShutdownDomain();
      }
    }
    catch (System.Exception ex) {
      ThrowNestedModuleLoadException(
          innerException, 
          ex);
    }
    catch {
      ThrowNestedModuleLoadException(
          innerException, 
          null);
    }
  }

  [System.Security.SecurityCritical]
  internal unsafe static ModuleSupport.LanguageSupport* LanguageSupportConstruct(ModuleSupport.LanguageSupport* self) {
    ConstructErrorMessageRoot(
        (GcStringRoot*)self);

    return self;
  }

  [System.Security.SecurityCritical]
  internal unsafe static void LanguageSupportDestruct(ModuleSupport.LanguageSupport* self) {
    DestructErrorMessageRoot(
        (GcStringRoot*)self);

  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Runtime.ConstrainedExecution.ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  [System.Security.SecurityCritical]
  internal unsafe static void Initialize(ModuleSupport.LanguageSupport* self) {
    // counted records whether the domain count was raised, so the failure path undoes only an
    // increment that actually happened.
    bool counted = false;
    RuntimeHelpers.PrepareConstrainedRegions();

    try {
      SetErrorMessage(
          (GcStringRoot*)self, 
          "The C++ module failed to load.\n");

      RuntimeHelpers.PrepareConstrainedRegions();

      // The increment and the flag sit in the finally of an empty try, so in a constrained region
      // they run together and are not split by a thread abort.
      try {
      }
      finally {
        Interlocked.Increment(
            ref appDomainCount);

        counted = true;
      }

      // Later phases overwrite the error message as they start, so a failure reports the text of
      // the last phase reached.
      InitializeCore(self);
    }
    catch (System.Exception ex) {
      if (counted) {
        Cleanup(
            self, ex);
      }

      // Rethrows as a module load exception carrying the current phase's message and the cause.
      ThrowModuleLoadException(
          GetErrorMessage(
            (GcStringRoot*)self), 
          ex);
    }
    catch {
      if (counted) {
        Cleanup(
            self, 
            null);

      }

      ThrowModuleLoadException(
          GetErrorMessage(
            (GcStringRoot*)self), 
          (Exception)null);
    }
  }

  [System.Security.SecuritySafeCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal unsafe static GcStringRoot* ConstructErrorMessageRoot(GcStringRoot* self) {
    // Starts with a handle to null. SetErrorMessage then swaps the target in place instead of
    // allocating a new handle for each message.
    IntPtr pointer = (IntPtr)GCHandle.Alloc((object)null);

    *(void**)self = pointer.ToPointer();
    return self;
  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal unsafe static void DestructErrorMessageRoot(GcStringRoot* self) {
    IntPtr pointer = new IntPtr(*(int*)self);
    GCHandle handle = (GCHandle)pointer;

    handle.Free();

    *(int*)self = 0;
  }

  /// <summary>
  /// Replaces the handle's target, so the previous message becomes collectable while the handle
  /// itself stays the same.
  /// </summary>
  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal unsafe static GcStringRoot* SetErrorMessage(GcStringRoot* self, string t) {
    IntPtr pointer = new IntPtr(*(int*)self);
    GCHandle handle = (GCHandle)pointer;

    handle.Target = t;
    return self;
  }

  [System.Security.SecuritySafeCritical]
  internal unsafe static string GetErrorMessage(GcStringRoot* self) {
    IntPtr pointer = new IntPtr(*(int*)self);
    GCHandle handle = (GCHandle)pointer;

    return (string)handle.Target;
  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal unsafe static System.ValueType GetLockHandle() {
    // Returns the stored handle boxed as a GCHandle, or null when no lock has been stored.
    if (lockHandle != null) {
      IntPtr pointer = new IntPtr(lockHandle);
      return (System.ValueType)GCHandle.FromIntPtr(pointer);
    }

    return null;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal unsafe static void SetLockObject(object value) {
    // Clears the stored handle before StoreLockObject records the new object.
    lockHandle = null;
    StoreLockObject(value);

  }

  [System.Security.SecuritySafeCritical]
  [System.Diagnostics.DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsLockCreated() {
    int result;
    if (GetLockObject() 
          ==null) {
      result = 0;
    }
    else {
      result = 1;
    }

    return (byte)result != 0;
  }

  /// <summary>
  /// The first reference creates the lock object and restarts the count, so a count left over from
  /// an earlier lock does not carry over. Each call then adds one.
  /// </summary>
  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal static void AddLockReference() {
    if (!IsLockCreated()) {
      SetLockObject(new object());

      lockRefCount = 0;
    }

    lockRefCount = lockRefCount + 1;
  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal static void RemoveLockReference() {
    // The lock is destroyed when the last reference goes. Each ReleaseLock must match an earlier
    // InitializeLock.
    lockRefCount = lockRefCount - 1;
    if (lockRefCount == 0) {
      DestroyLock();
    }
  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal static void EnterLock() {
    Monitor.Enter(
        GetLockObject());

  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal static void ExitLock() {
    Monitor.Exit(
        GetLockObject());

  }

  /// <summary>
  /// Enters the lock only when it exists. Callers must use the result to decide whether TryExitLock
  /// is needed.
  /// </summary>
  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool TryEnterLock() {
    bool entered = false;
    if (IsLockCreated()) {
      EnterLock();

      entered = true;
    }

    return entered;
  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool TryExitLock() {
    bool exited = false;
    if (IsLockCreated()) {
      ExitLock();

      exited = true;
    }

    return exited;
  }

  /// <summary>
  /// Adds a reference and reports whether a lock object now exists.
  /// </summary>
  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool InitializeLock() {
    AddLockReference();

    return IsLockCreated();
  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal static void ReleaseLock() {
    RemoveLockReference();

  }

  [System.Security.SecurityCritical]
  internal unsafe static int _atexit_helper(delegate*<void> func, uint* __pexit_list_size, delegate*<void>** __ponexitend_e, delegate*<void>** __ponexitbegin_e) {
    bool lockTaken = true;
    delegate*<void>* end, begin;
    uint listSize, usedBytes;
    uint increment;
    uint byteIncrement;
    int byteCount;
    delegate*<void> registered = null;
    if (func == null) {
      return -1;
    }

    // Without a lock nothing is registered, and the method falls through to -1.
    if (TryEnterLock() == lockTaken) {
      try {
        try {
          begin = (delegate*<void>*)DecodePointer(
              (void*)*__ponexitbegin_e);

          end = (delegate*<void>*)DecodePointer(
              (void*)*__ponexitend_e);

          // Bytes in use, so byteCount / 4 is the number of entries. The unsigned compare makes
          // the list grow once the used entries reach the capacity. A capacity of 0 wraps to a
          // huge value, so that case never grows.
          byteCount = (int)((sbyte*)end - (sbyte*)begin);
          if ((uint)(*(int*)__pexit_list_size - 1) < (uint)byteCount >> 2) {
            try {
              // The block grows by its current byte size, capped at 2048 bytes, and the capacity
              // grows by the same amount in entries, capped at 512. For example, a full 32-entry
              // list of 128 bytes becomes 256 bytes with capacity 64.
              usedBytes = (uint)(*(int*)__pexit_list_size * 4);
              if (usedBytes < 2048U) {
                byteIncrement = usedBytes;
              }
              else {
                byteIncrement = 2048U;
              }

              IntPtr newSize = new IntPtr((int)(usedBytes + byteIncrement));
              IntPtr oldBlock = new IntPtr((void*)begin);
              IntPtr newBlock = Marshal.ReAllocHGlobal(
                  oldBlock, 
                  newSize);

              // The end pointer is rebuilt from the new block and the saved byte count, because
              // the reallocation may move the block.
              end = (delegate*<void>*)((sbyte*)newBlock.ToPointer() + byteCount);
              begin = (delegate*<void>*)newBlock.ToPointer();
              listSize = (uint)(*(int*)__pexit_list_size);
              if (512U < listSize) {
                increment = 512U;
              }
              else {
                increment = listSize;
              }

              *(int*)__pexit_list_size = (int)(listSize + increment);
            }
            catch (OutOfMemoryException) {
              // When the large growth fails, a second attempt asks for just two more entries:
              // capacity × 4 + 8 bytes. end is shifted by however far the block moved.
              IntPtr smallSize = new IntPtr(*(int*)__pexit_list_size * 4 + 8);
              IntPtr oldBlock = new IntPtr((void*)begin);
              IntPtr newBlock = Marshal.ReAllocHGlobal(
                  oldBlock, 
                  smallSize);

              end = (delegate*<void>*)((sbyte*)newBlock.ToPointer() - (sbyte*)begin + (sbyte*)end);
              begin = (delegate*<void>*)newBlock.ToPointer();
              *(int*)__pexit_list_size = *(int*)__pexit_list_size + 2;
            }
          }

          *end = func;
          end = end + 1;
          registered = func;
          *__ponexitbegin_e = (delegate*<void>*)EncodePointer((void*)begin);
          *__ponexitend_e = (delegate*<void>*)EncodePointer((void*)end);
        }
        catch (OutOfMemoryException) {
        }
      }
      finally {
        // The lock is released on every path, including an exception from the reallocation.
        TryExitLock();
      }

      if (registered != null) {
        return 0;
      }
    }

    return -1;
  }

  [System.Security.SecurityCritical]
  [System.Diagnostics.DebuggerStepThrough]
  internal unsafe static int _initatexit_m() {
    bool lockReady = true;
    int result = 0;
    if ((InitializeLock()
          ==lockReady)) {
      IntPtr block = Marshal.AllocHGlobal(
          128);

      onexitBegin = (delegate*<void>*)EncodePointer(block.ToPointer());
      onexitEnd = onexitBegin;
      exitListSize = 32U;
      result = 1;
    }

    return result;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal unsafe static int _initatexit_app_domain() {
    bool lockReady = true;
    if ((InitializeLock()
          ==lockReady)) {
      IntPtr block = Marshal.AllocHGlobal(
          128);

      __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(
          block.ToPointer());

      __onexitend_app_domain = __onexitbegin_app_domain;
      __exit_list_size_app_domain = 32U;
    }

    return 1;
  }

  [System.Diagnostics.DebuggerStepThrough]
  internal static ModuleHandle GetThisModuleHandle() {
    return typeof(ModuleSupport.ThisModule).Module.ModuleHandle;
  }

  [System.Diagnostics.DebuggerStepThrough]
  [System.Security.SecurityCritical]
  internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken) {
    IntPtr functionPointer;
    RuntimeMethodHandle methodHandle;
    ModuleHandle module = GetThisModuleHandle();

    methodHandle = module.ResolveMethodHandle((int)methodToken);

    functionPointer = methodHandle.GetFunctionPointer();

    return (delegate*<void*>)functionPointer.ToPointer();
  }
}
