/*
 * Bridges managed and native code. It allocates native implementation objects and keeps managed
 * objects reachable from native structs through GCHandles. It also supplies the sized allocation,
 * string, tree and vector helpers those structs rely on. Each newXxxWrapper call allocates a
 * fixed-size block, runs a constructor on it and frees the block if that constructor throws; on
 * any exception it shows a message box and returns null. Each handle-holding struct keeps a
 * GCHandle in its first 64-bit word: an Init call must come before any Get or Assign, and one
 * matching Free call ends its use. The later part handles module start-up and shutdown:
 * InitializeLanguageSupport counts a live module in azq, DomainUnload and Cleanup bring that count
 * back down, and a reference-counted lock plus encoded exit tables hold the state these steps
 * share.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using b;
using FDO_Com;
using MapCom;
using msclr.interop.details;
using std;

internal static unsafe partial class Module1
{
	/// <summary>
	/// Set to 1 by DomainUnload through Interlocked.Exchange, so only the first unload that finds
	/// it 0 runs the exit callbacks; ResetUninitialized returns it to 0. FixedAddressValueType
	/// keeps the field at one address for the life of the domain.
	/// </summary>
	[FixedAddressValueType]
	internal static int Uninitialized;

	/// <summary>
	/// Start-up progress markers; the shown code only resets them to Progress.NotStarted through
	/// the Reset methods.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress VtableInitProgress;

	[FixedAddressValueType]
	internal static Progress NativeInitProgress;

	/// <summary>
	/// DomainUnload does nothing while this is 0; ResetInitialized sets it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int Initialized;

	[FixedAddressValueType]
	internal static bool IsDefaultDomain;

	[FixedAddressValueType]
	internal static Progress ProcessInitProgress;

	[FixedAddressValueType]
	internal static Progress AppDomainInitProgress;

	/// <summary>
	/// End of the app-domain exit table; _initatexit_app_domain starts it equal to the encoded
	/// start value, marking an empty table.
	/// </summary>
	[FixedAddressValueType]
	internal static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value of the lock object, or null when none is stored; GetLock turns it back
	/// into a GCHandle.
	/// </summary>
	[FixedAddressValueType]
	internal static void* LockHandle;

	/// <summary>
	/// Number of InitializeLock calls not yet matched by UninitializeLock; when ReleaseLockRef
	/// brings it to 0, cib is called.
	/// </summary>
	[FixedAddressValueType]
	internal static int LockRefCount;

	/// <summary>
	/// Capacity of the app-domain exit table in entries, set to 32 for the 256-byte block.
	/// </summary>
	[FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	/// <summary>
	/// Start of the app-domain exit table, kept in the form EncodePointer returns rather than as a
	/// raw address.
	/// </summary>
	[FixedAddressValueType]
	internal static delegate*<void>* __onexitbegin_app_domain;

	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* DecodePointer(void* _Ptr);

	/// <summary>
	/// Used by the two exit-table set-up methods, so the stored table start is an encoded value
	/// that must be decoded before use as an address.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	public static extern void* EncodePointer(void* _Ptr);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _invalid_parameter_noinfo_noreturn();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int WideCharToMultiByte(uint p0, uint p1, char* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* NewArray(ulong p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __ExceptionPtrDestroy(void* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void delete(void* p0, ulong p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ThrowNativeLengthError(sbyte* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ThrowNativeRangeError(sbyte* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __ExceptionPtrCopy(void* p0, void* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* @new(ulong p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* memmove(void* p0, void* p1, ulong p2);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DeleteArray(void* p0, ulong p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DeleteArray(void* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __std_exception_destroy(__std_exception_data* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void VariantInit(tagVARIANT* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxQueryExceptionSize();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxDetectRethrow(void* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int* _errno();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ThrowNativeArgumentError(sbyte* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int wcstol(char* p0, char** p1, int p2);

	/// <summary>
	/// Reached from CheckHResult, CopyVariant and ChangeVariantType whenever an HRESULT is
	/// negative.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _com_issue_error(int p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int VariantChangeType(tagVARIANT* p0, tagVARIANT* p1, ushort p2, ushort p3);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int VariantClear(tagVARIANT* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void** __current_exception_context();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void** __current_exception();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* _getFiberPtrId();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true, EntryPoint = "")]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void abort();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	/// <summary>
	/// Placement form: nothing is allocated, and the caller's address comes back unchanged so an
	/// object can be built there. Every other overload taking a __clr_placement_new_t tag behaves
	/// the same way.
	/// </summary>
	internal static void* @new(ulong size, void* _Where, g.__clr_placement_new_t placement)
	{
		return _Where;
	}

	/// <summary>
	/// Untagged placement form with the same behaviour; _Size is not used.
	/// </summary>
	internal static void* @new(ulong _Size, void* _Where)
	{
		return _Where;
	}

	/// <summary>
	/// Releases the exception reference held in self through the runtime helper; CopyExceptionPtr
	/// is the assignment counterpart and returns self for chaining.
	/// </summary>
	internal static void DestroyExceptionPtr(exception_ptr* self)
	{
		__ExceptionPtrDestroy((void*)self);
	}

	[SpecialName]
	internal static exception_ptr* CopyExceptionPtr(exception_ptr* self, exception_ptr* _Rhs)
	{
		__ExceptionPtrCopy((void*)self, (void*)_Rhs);
		return self;
	}

	internal static long MaxSignedValue()
	{
		return long.MaxValue;
	}

	internal static void* AllocateBytes(ulong _Bytes)
	{
		return @new(_Bytes);
	}

	/// <summary>
	/// Empty body: with this container base, orphaning, swapping and proxy allocation have no
	/// effect. The same holds for the other empty Orphan, Destroy, Adopt and Propagate methods in
	/// this class.
	/// </summary>
	internal static void ContainerOrphanAll(_Container_base0* self)
	{
	}

	internal static void ContainerSwapProxy(_Container_base0* self, _Container_base0* other)
	{
	}

	internal static void ContainerAllocProxy(_Container_base0* self, _Fake_allocator* allocator)
	{
	}

	/// <summary>
	/// Copies only the first 64-bit word of the iterator base from _Right into self and returns
	/// self for chaining.
	/// </summary>
	internal static _Iterator_base12* AssignIteratorBase(_Iterator_base12* self, _Iterator_base12* _Right)
	{
		*(long*)self = *(long*)_Right;
		return self;
	}

	internal static _Fake_proxy_ptr_impl* ConstructFakeProxy(_Fake_proxy_ptr_impl* self, _Fake_allocator* allocator, _Container_base0* container)
	{
		return self;
	}

	internal static void ReleaseFakeProxy(_Fake_proxy_ptr_impl* self)
	{
	}

	/// <summary>
	/// Counts above int.MaxValue are rejected because the string constructor takes an int length.
	/// For example, 2147483648 throws ArgumentOutOfRangeException, while 5 copies five UTF-16 units
	/// from _src without looking for a terminator.
	/// </summary>
	internal static string MarshalToString(char* _src, ulong _count)
	{
		bool flag = _count > 2147483647UL;
		if (flag)
		{
			throw new ArgumentOutOfRangeException("Size of string exceeds INT_MAX.");
		}
		return new string(_src, 0, (int)_count);
	}

	[SpecialName]
	internal static cg* AssignTag(cg* self, cg* other)
	{
		return self;
	}

	internal static CMapComCollectionWrapper* newMapComCollectionWrapper()
	{
		try
		{
			CMapComCollectionImpl* ptr = (CMapComCollectionImpl*)@new(16UL);
			CMapComCollectionImpl* impl;
			bool constructed = false;
			try
			{
				if (ptr != null)
				{
					impl = beu(ptr);
				}
				else
				{
					impl = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					delete((void*)ptr, 16UL);
				}
			}
			return (CMapComCollectionWrapper*)impl;
		}
		catch (Exception ex)
		{
			MessageBox.Show(string.Format("MapComMgd::CMapComCollectionImpl() Exception: {0}", ex.Message));
			return null;
		}
	}

	/// <summary>
	/// Casts the layer wrapper straight to its implementation type before calling bfa, so the
	/// wrapper pointer must actually address a CMapComLayerImpl.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool CollectionAddLayer(CMapComCollectionImpl* self, CMapComLayerWrapper* layer)
	{
		return bfa(self, (CMapComLayerImpl*)layer);
	}

	/// <summary>
	/// Reads the first 64-bit word of self as a GCHandle and returns its target as FeatureData. The
	/// handle must come from InitFeatureDataHandle and not yet be freed, because converting a zero
	/// word to a GCHandle throws. A target of another type fails the cast with
	/// InvalidCastException.
	/// </summary>
	[SecuritySafeCritical]
	internal static FeatureData GetFeatureData(ck* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		FeatureData result = (FeatureData)gcHandle.Target;
		return result;
	}

	/// <summary>
	/// Copies the target object, not the handle: self keeps its own GCHandle and only its Target
	/// changes. Each struct can therefore free its own handle without affecting the other.
	/// </summary>
	internal static ck* AssignFeatureData(ck* self, ck* other)
	{
		FeatureData target = GetFeatureDataTarget(other);
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = target;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static ck* AssignFeatureData(ck* self, FeatureData value)
	{
		// Replaces the target of self's existing handle; no new handle is allocated, so nothing
		// extra needs freeing.
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = value;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeFeatureDataHandle(ck* self)
	{
		// Frees the handle and writes 0 back, so a later Get or Assign fails at the GCHandle
		// conversion instead of using a freed handle.
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Free();
		*(long*)self = 0L;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static ck* InitFeatureDataHandle(ck* self)
	{
		// Allocates a fresh GCHandle with a null target and stores its raw value in self's first
		// word. This must run before any Get, Assign or Free on the same struct.
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(void**)self = intPtr.ToPointer();
		return self;
	}

	[SecuritySafeCritical]
	internal static MapComLayer GetMapComLayer(cl* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		MapComLayer result = (MapComLayer)gcHandle.Target;
		return result;
	}

	/// <summary>
	/// Assigning a string to itself returns at once. Otherwise bge runs on self before bgj reads
	/// from _Right, so self is processed before the new content arrives.
	/// </summary>
	internal static ao* AssignWString(ao* self, ao* _Right)
	{
		bool flag = self != _Right;
		if (flag)
		{
			bge(self);
			bgj(self, _Right);
		}
		return self;
	}

	/// <summary>
	/// Hands the buffer pointer to the caller and leaves null behind. A later DestroyCharBuffer on
	/// self then passes null to DeleteArray, and the caller owns the array.
	/// </summary>
	internal static sbyte* ReleaseCharBuffer(ct* self)
	{
		sbyte* result = *(sbyte**)self;
		*(long*)self = 0L;
		return result;
	}

	internal static sbyte* GetCharBuffer(ct* self)
	{
		return *(sbyte**)self;
	}

	internal static void DestroyCharBuffer(ct* self)
	{
		DeleteArray(*(void**)self);
	}

	/// <summary>
	/// Stores a new array of _size bytes in self's first word; pair it with DestroyCharBuffer or
	/// ReleaseCharBuffer.
	/// </summary>
	internal static ct* CreateCharBuffer(ct* self, ulong _size)
	{
		*(void**)self = NewArray(_size);
		return self;
	}

	internal static void DestroyCompressedPair(cz* self)
	{
	}

	internal static void DestroyStringVal(dd* self)
	{
	}

	[SecuritySafeCritical]
	internal static FeatureData GetFeatureDataTarget(ck* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		FeatureData result = (FeatureData)gcHandle.Target;
		return result;
	}

	/// <summary>
	/// This and the other allocator, tree and list accessors return the same address under another
	/// pointer type, with no field offset applied.
	/// </summary>
	internal static di* GetStringAllocator(ao* self)
	{
		return (di*)self;
	}

	internal static di* GetStringAllocatorConst(ao* self)
	{
		return (di*)self;
	}

	/// <summary>
	/// Runs the same bge then bgj sequence as AssignWString but without the self-assignment check;
	/// the _Equal_allocators argument only selects this overload.
	/// </summary>
	internal static void MoveAssignString(ao* self, ao* _Right, _Equal_allocators equalAllocators)
	{
		bge(self);
		bgj(self, _Right);
	}

	internal static void DestroyBxty(dd._Bxty* self)
	{
	}

	internal static di* CopyAllocator(di* self, di* _Al)
	{
		return self;
	}

	/// <summary>
	/// Returns a pointer to the larger value, and _Left on a tie: MaxOf(&amp;3,&amp;3) gives _Left
	/// and MaxOf(&amp;2,&amp;7) gives _Right.
	/// </summary>
	internal static ulong* MaxOf(ulong* _Left, ulong* _Right)
	{
		bool flag = *_Left >= *_Right;
		ulong* result;
		if (flag)
		{
			result = _Left;
		}
		else
		{
			result = _Right;
		}
		return result;
	}

	internal static di* GetPairAllocator(cz* self)
	{
		return (di*)self;
	}

	internal static di* GetPairAllocatorConst(cz* self)
	{
		return (di*)self;
	}

	internal static void PropagateAllocatorOnMove(ao* self, ao* _Right)
	{
	}

	internal static ulong StringMaxSize(ao* self)
	{
		return 9223372036854775806UL;
	}

	internal static char* AllocateChars(di* self, ulong _Count)
	{
		bool flag = _Count > 9223372036854775807UL;
		if (flag)
		{
			bdj();
		}
		ulong num = _Count * 2UL;
		void* ptr;
		bool flag2 = num >= 4096UL;
		if (flag2)
		{
			ptr = bib(num);
		}
		else
		{
			bool flag3 = num != 0UL;
			if (flag3)
			{
				ptr = @new(num);
			}
			else
			{
				ptr = null;
			}
		}
		return (char*)ptr;
	}

	internal static void AssignChar(char* _Left, char* _Right)
	{
		*(ushort*)_Left = *(ushort*)_Right;
	}

	/// <summary>
	/// The byte count is _Count*2 because each char is two bytes; memmove keeps the copy correct
	/// when the two ranges overlap.
	/// </summary>
	internal static char* MoveChars(char* _First1, char* _First2, ulong _Count)
	{
		memmove((void*)_First1, (void*)_First2, _Count * 2UL);
		return _First1;
	}

	internal static ulong CharAllocatorMaxSize(di* allocator)
	{
		return 9223372036854775807UL;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool StringEquals(ao* _Left, ao* _Right)
	{
		return bhs(_Left, _Right);
	}

	internal static ao* MoveStringRef(ao* _Val)
	{
		return _Val;
	}

	internal static di* ForwardAllocator(di* _Arg)
	{
		return _Arg;
	}

	internal static void DestroyCharPointer(char** _Obj)
	{
	}

	/// <summary>
	/// Returns a pointer to the smaller value. On a tie the test *_Right &gt;= *_Left holds and
	/// _Left is returned, the same tie rule as MaxOf.
	/// </summary>
	internal static ulong* MinOf(ulong* _Left, ulong* _Right)
	{
		bool flag = *_Right >= *_Left;
		ulong* result;
		if (flag)
		{
			result = _Left;
		}
		else
		{
			result = _Right;
		}
		return result;
	}

	internal static void ConstructCharPointer(char** _Obj, char** source)
	{
		*_Obj = *source;
	}

	internal static char* UnfancyChars(char* _Ptr)
	{
		return _Ptr;
	}

	internal static void ConstructCharPointerCopy(char** _Obj, char** source)
	{
		*_Obj = *source;
	}

	internal static void PropagateAllocatorOnSwap(di* _Left, di* _Right)
	{
	}

	internal static dd* AddressOfStringVal(dd* _Val)
	{
		return _Val;
	}

	internal static dd* AddressOfStringValConst(dd* _Val)
	{
		return _Val;
	}

	/// <summary>
	/// Same bound as AllocateChars: counts above long.MaxValue reach bdj before the doubling, and
	/// 10 chars give 20 bytes.
	/// </summary>
	internal static ulong CharBytes(ulong _Count)
	{
		bool flag = _Count > 9223372036854775807UL;
		if (flag)
		{
			bdj();
		}
		return _Count * 2UL;
	}

	internal static void* AllocateRaw(ulong _Bytes)
	{
		bool flag = _Bytes >= 4096UL;
		void* result;
		if (flag)
		{
			result = bib(_Bytes);
		}
		else
		{
			bool flag2 = _Bytes != 0UL;
			if (flag2)
			{
				result = @new(_Bytes);
			}
			else
			{
				result = null;
			}
		}
		return result;
	}

	internal static di* AllocatorSelf(di* self)
	{
		return self;
	}

	/// <summary>
	/// Zeroes the first 64-bit word of the buffer union and returns it.
	/// </summary>
	internal static dd._Bxty* InitBxty(dd._Bxty* self)
	{
		*(long*)self = 0L;
		return self;
	}

	internal static di* MoveAllocator(di* _Arg)
	{
		return _Arg;
	}

	internal static char** AddressOfCharPointer(char** _Val)
	{
		return _Val;
	}

	internal static void* VoidifyCharPointer(char** _It)
	{
		return (void*)_It;
	}

	internal static char** ForwardCharPointer(char** _Arg)
	{
		return _Arg;
	}

	internal static char** MoveCharPointer(char** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Lengths are compared first, so wmemcmp only runs when both sides have the same size. Two
	/// empty strings, both of size 0, compare equal.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool CharsEqual(char* _Left, ulong _Left_size, char* _Right, ulong _Right_size)
	{
		int result;
		bool flag = _Left_size == _Right_size && wmemcmp(_Left, _Right, _Left_size) == 0;
		if (flag)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result != 0;
	}

	internal static int CompareChars(char* _First1, char* _First2, ulong _Count)
	{
		return wmemcmp(_First1, _First2, _Count);
	}

	internal static void* @new(ulong size, void* _Where, f.__clr_placement_new_t placement)
	{
		return _Where;
	}

	/// <summary>
	/// Same construct-or-free pattern as newMapComCollectionWrapper, with a 32-byte block and bil
	/// as constructor; the allocation and the delete both use 32.
	/// </summary>
	internal static CMapComLayerWrapper* newMapComLayerWrapper()
	{
		try
		{
			CMapComLayerImpl* ptr = (CMapComLayerImpl*)@new(32UL);
			CMapComLayerImpl* impl;
			bool constructed = false;
			try
			{
				if (ptr != null)
				{
					impl = bil(ptr);
				}
				else
				{
					impl = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					delete((void*)ptr, 32UL);
				}
			}
			return (CMapComLayerWrapper*)impl;
		}
		catch (Exception ex)
		{
			MessageBox.Show(string.Format("MapComMgd::newMapComLayerWrapper() Exception: {0}", ex.Message));
			return null;
		}
	}

	/// <summary>
	/// Casts the source wrapper to its implementation type before calling bip; LayerCopyFrom does
	/// the same wrapper-to-impl cast for bir.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool LayerSetSource(CMapComLayerImpl* self, CMapComSourceWrapper* src)
	{
		return bip(self, (CMapComSourceImpl*)src);
	}

	internal static void LayerCopyFrom(CMapComLayerImpl* self, CMapComLayerWrapper* src)
	{
		bir(self, (CMapComLayerImpl*)src);
	}

	[SecuritySafeCritical]
	internal static MapComLayer GetMapComLayerTarget(cl* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		MapComLayer result = (MapComLayer)gcHandle.Target;
		return result;
	}

	/// <summary>
	/// Reads the target through GetMapComLayer and stores it in self's existing handle, so the two
	/// structs keep separate handles to one object.
	/// </summary>
	internal static cl* AssignMapComLayer(cl* self, cl* other)
	{
		MapComLayer target = GetMapComLayer(other);
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = target;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static cl* AssignMapComLayer(cl* self, MapComLayer value)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = value;
		return self;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void FreeMapComLayerHandle(cl* self)
	{
		// Frees and zeroes, as FreeFeatureDataHandle does, so the struct needs
		// InitMapComLayerHandle again before reuse.
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Free();
		*(long*)self = 0L;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static cl* InitMapComLayerHandle(cl* self)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(void**)self = intPtr.ToPointer();
		return self;
	}

	[SecuritySafeCritical]
	internal static MapComSource GetMapComSource(cm* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		MapComSource result = (MapComSource)gcHandle.Target;
		return result;
	}

	internal static cm* AssignMapComSource(cm* self, cm* other)
	{
		MapComSource target = GetMapComSource(other);
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = target;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static cm* AssignMapComSource(cm* self, MapComSource value)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = value;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeMapComSourceHandle(cm* self)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Free();
		*(long*)self = 0L;
	}

	internal static void* @new(ulong size, void* _Where, o.__clr_placement_new_t placement)
	{
		return _Where;
	}

	internal static void AdoptIterator(_Iterator_base0* self, void* parent)
	{
	}

	/// <summary>
	/// Only negative HRESULTs count as failures: 0 and positive success codes such as 1 pass
	/// through, and any negative value goes to _com_issue_error.
	/// </summary>
	internal static void CheckHResult(int hr)
	{
		bool flag = hr < 0;
		if (flag)
		{
			_com_issue_error(hr);
		}
	}

	internal static _variant_t* InitVariant(_variant_t* self)
	{
		VariantInit((tagVARIANT*)self);
		return self;
	}

	/// <summary>
	/// Initialises self first so VariantCopy starts from an empty VARIANT, since VariantCopy clears
	/// its destination before copying. A failing HRESULT is raised through _com_issue_error.
	/// </summary>
	[SpecialName]
	internal static _variant_t* CopyVariant(_variant_t* self, _variant_t* varSrc)
	{
		VariantInit((tagVARIANT*)self);
		int num = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
		bool flag = num < 0;
		if (flag)
		{
			_com_issue_error(num);
		}
		return self;
	}

	/// <summary>
	/// A null pSrc converts self in place. The call is skipped only for an in-place conversion to
	/// the type already stored in self's first ushort, the VARIANT type field. Any distinct source
	/// always goes to VariantChangeType with flags 0.
	/// </summary>
	internal static void ChangeVariantType(_variant_t* self, ushort vartype, _variant_t* pSrc)
	{
		if (pSrc == null)
		{
			pSrc = self;
		}
		bool flag = self != pSrc || vartype != *(ushort*)self;
		if (flag)
		{
			int num = VariantChangeType((tagVARIANT*)self, (tagVARIANT*)pSrc, 0, vartype);
			bool failed = num < 0;
			if (failed)
			{
				_com_issue_error(num);
			}
		}
	}

	/// <summary>
	/// Clears self through VariantClear and discards its HRESULT.
	/// </summary>
	internal static void ClearVariant(_variant_t* self)
	{
		VariantClear((tagVARIANT*)self);
	}

	/// <summary>
	/// Passes self twice, viewed as tree and as node allocator, to bsr; DestroyIntKeyTree does the
	/// same with bsn.
	/// </summary>
	internal static void DestroyStringKeyTree(gg* self)
	{
		bsr((ha*)self, (hn*)self);
	}

	internal static void DestroyIntKeyTree(gh* self)
	{
		bsn((hj*)self, (hl*)self);
	}

	/// <summary>
	/// Builds the same object as newMapComManager2Wrapper and only changes the pointer type.
	/// </summary>
	internal static CMapComManagerWrapper* newMapComManagerWrapper()
	{
		return (CMapComManagerWrapper*)newMapComManager2Wrapper();
	}

	/// <summary>
	/// Same pattern as the other factory methods, with a 64-byte block and bkl as constructor. The
	/// message text names newMapComManagerWrapper, which also reaches this method.
	/// </summary>
	internal static CMapComManager2Wrapper* newMapComManager2Wrapper()
	{
		try
		{
			CMapComManagerImpl* ptr = (CMapComManagerImpl*)@new(64UL);
			CMapComManagerImpl* impl;
			bool constructed = false;
			try
			{
				if (ptr != null)
				{
					impl = bkl(ptr);
				}
				else
				{
					impl = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					delete((void*)ptr, 64UL);
				}
			}
			return (CMapComManager2Wrapper*)impl;
		}
		catch (Exception ex)
		{
			MessageBox.Show(string.Format("MapComMgd::newMapComManagerWrapper() Exception: {0}", ex.Message));
			return null;
		}
	}

	internal static void DestroyNodeList(gm* self)
	{
		bru((hf*)self, (hg*)self);
	}

	/// <summary>
	/// An iterator holds a node pointer in its first word, and the value starts 32 bytes into the
	/// node, so a node at 0x1000 yields 0x1020.
	/// </summary>
	internal static gp* GetMapIteratorValue(go* self)
	{
		return (gp*)(*(long*)self + 32L);
	}

	/// <summary>
	/// Two iterators are equal when they hold the same node pointer; the container itself is not
	/// compared.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IteratorsEqual(gq* self, gq* _Right)
	{
		return *(long*)self == *(long*)_Right;
	}

	internal static void PushBackReferenceSystem(gn* self, CReferenceSystem* _Val)
	{
		bnl(self, _Val);
	}

	internal static gs* GetListIteratorValue(gr* self)
	{
		return (gs*)(*(long*)self + 32L);
	}

	internal static void DestroyNodeList(gt* self)
	{
		bru((hf*)self, (hg*)self);
	}

	internal static void PushBackLong(gl* self, long* _Val)
	{
		bnv(self, _Val);
	}

	/// <summary>
	/// The vector's first word holds the pointer to its first element.
	/// </summary>
	internal static CMapComLayerWrapper** GetLayerVectorBegin(gj* self)
	{
		return *(CMapComLayerWrapper***)self;
	}

	internal static void DestroyLayerVector(gj* self)
	{
		bqg(self);
	}

	internal static void PushBackInt(gi* self, int* _Val)
	{
		boe(self, _Val);
	}

	internal static void DestroyIntVector(gi* self)
	{
		bqj(self);
	}

	/// <summary>
	/// Same GCHandle read as GetFeatureData, cast to SelectionFilterDefinitions; the matching Init,
	/// Assign and Free methods follow the same rules.
	/// </summary>
	[SecuritySafeCritical]
	internal static SelectionFilterDefinitions GetSelectionFilters(gu* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		SelectionFilterDefinitions result = (SelectionFilterDefinitions)gcHandle.Target;
		return result;
	}

	internal static gu* AssignSelectionFilters(gu* self, gu* other)
	{
		SelectionFilterDefinitions target = GetSelectionFilters(other);
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = target;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static gu* AssignSelectionFilters(gu* self, SelectionFilterDefinitions value)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = value;
		return self;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void FreeSelectionFiltersHandle(gu* self)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Free();
		*(long*)self = 0L;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static gu* InitSelectionFiltersHandle(gu* self)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(void**)self = intPtr.ToPointer();
		return self;
	}

	/// <summary>
	/// Allocates a new GCHandle for other's target rather than copying the handle value, so self
	/// and other can each be freed once without freeing the other's handle.
	/// </summary>
	[SpecialName]
	internal static cl* CopyMapComLayerHandle(cl* self, cl* other)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)other);
		IntPtr copy = (IntPtr)GCHandle.Alloc(gcHandle.Target);
		*(void**)self = copy.ToPointer();
		return self;
	}

	internal static void DestroyIntKeyTree(gv* self)
	{
		bsn((hj*)self, (hl*)self);
	}

	/// <summary>
	/// Stores the node pointer that bsp returns for _Keyval in result's first word and returns
	/// result.
	/// </summary>
	internal static go* FindByKey(gw* self, go* result, ao* _Keyval)
	{
		*(long*)result = (long)bsp(self, _Keyval);
		return result;
	}

	/// <summary>
	/// The end iterator is the node pointer kept in the map's first word.
	/// </summary>
	internal static go* MapEnd(gw* self, go* result)
	{
		*(long*)result = *(long*)self;
		return result;
	}

	internal static void DestroyStringKeyTree(gw* self)
	{
		bsr((ha*)self, (hn*)self);
	}

	/// <summary>
	/// Same GCHandle pattern, with ReferenceSystemsArray as the target type;
	/// GetReferenceSystemsArrayTarget reads it the same way.
	/// </summary>
	[SecuritySafeCritical]
	internal static ReferenceSystemsArray GetReferenceSystemsArray(gx* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		ReferenceSystemsArray result = (ReferenceSystemsArray)gcHandle.Target;
		return result;
	}

	internal static gx* AssignReferenceSystemsArray(gx* self, gx* other)
	{
		ReferenceSystemsArray target = GetReferenceSystemsArrayTarget(other);
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = target;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static gx* AssignReferenceSystemsArray(gx* self, ReferenceSystemsArray value)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = value;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeReferenceSystemsArrayHandle(gx* self)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Free();
		*(long*)self = 0L;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static gx* InitReferenceSystemsArrayHandle(gx* self)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(void**)self = intPtr.ToPointer();
		return self;
	}

	/// <summary>
	/// Same GCHandle pattern for an FDO_Com target; AssignFdoCom(gy*, gy*) reads the other side
	/// through GetFdoComTarget.
	/// </summary>
	[SecuritySafeCritical]
	internal static FDO_Com.FDO_Com GetFdoCom(gy* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		FDO_Com.FDO_Com result = (FDO_Com.FDO_Com)gcHandle.Target;
		return result;
	}

	internal static gy* AssignFdoCom(gy* self, gy* other)
	{
		FDO_Com.FDO_Com target = GetFdoComTarget(other);
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = target;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static gy* AssignFdoCom(gy* self, FDO_Com.FDO_Com value)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = value;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeFdoComHandle(gy* self)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Free();
		*(long*)self = 0L;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static gy* InitFdoComHandle(gy* self)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(void**)self = intPtr.ToPointer();
		return self;
	}

	/// <summary>
	/// Elements sit 32 bytes apart from the start pointer in self's first word, so _Pos 3 resolves
	/// to start + 96. _Pos must stay below the element count, as nothing here checks it.
	/// </summary>
	internal static ao* StringAt(cj* self, ulong _Pos)
	{
		return (ao*)((long)(_Pos * 32UL) + *(long*)self);
	}

	internal static ao* StringAtConst(cj* self, ulong _Pos)
	{
		return (ao*)((long)(_Pos * 32UL) + *(long*)self);
	}

	internal static void DestroyStringVector(cj* self)
	{
		bqw(self);
	}

	/// <summary>
	/// Stores only the node pointer; the tree argument is not kept, so the iterator can't be
	/// checked against its container.
	/// </summary>
	internal static go* ConstructMapIterator(go* self, gz* node, ha* tree)
	{
		*(gz**)self = node;
		return self;
	}

	internal static gq* ConstructMapConstIterator(gq* self, gz* node, ha* tree)
	{
		*(gz**)self = node;
		return self;
	}

	internal static gp* AddressOfMapValue(gp* _Val)
	{
		return _Val;
	}

	internal static gp* GetMapIteratorValuePtr(go* self)
	{
		return (gp*)(*(long*)self + 32L);
	}

	internal static hc* ConstructTreeIterator(hc* self, gz* _Pnode, ha* _Plist)
	{
		*(gz**)self = _Pnode;
		return self;
	}

	internal static hd* GetReferenceSystemAllocator(gn* self)
	{
		return (hd*)self;
	}

	internal static void OrphanReferenceSystemRange(gn* self, CReferenceSystem* first, CReferenceSystem* last)
	{
	}

	/// <summary>
	/// Same as the tree iterators: the list argument is ignored and only the node pointer is
	/// stored.
	/// </summary>
	internal static gr* ConstructListIterator(gr* self, he* _Pnode, hf* _Plist)
	{
		*(he**)self = _Pnode;
		return self;
	}

	internal static hf* GetList(gt* self)
	{
		return (hf*)self;
	}

	internal static hf* GetListConst(gt* self)
	{
		return (hf*)self;
	}

	internal static hg* GetListNodeAllocator(gt* self)
	{
		return (hg*)self;
	}

	internal static hh* GetLongAllocator(gl* self)
	{
		return (hh*)self;
	}

	internal static void OrphanLongRange(gl* self, long* first, long* last)
	{
	}

	internal static hi* GetIntAllocator(gi* self)
	{
		return (hi*)self;
	}

	internal static void OrphanIntRange(gi* self, int* first, int* last)
	{
	}

	internal static void OrphanIntTreeNode(hj* self, hk* _Ptr)
	{
	}

	internal static hj* GetIntTree(gv* self)
	{
		return (hj*)self;
	}

	internal static hl* GetIntTreeNodeAllocator(gv* self)
	{
		return (hl*)self;
	}

	internal static void OrphanStringTreeNode(ha* self, gz* _Ptr)
	{
	}

	internal static ha* GetStringTree(gw* self)
	{
		return (ha*)self;
	}

	internal static hn* GetStringTreeNodeAllocator(gw* self)
	{
		return (hn*)self;
	}

	[SecuritySafeCritical]
	internal static ReferenceSystemsArray GetReferenceSystemsArrayTarget(gx* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		ReferenceSystemsArray result = (ReferenceSystemsArray)gcHandle.Target;
		return result;
	}

	[SecuritySafeCritical]
	internal static FDO_Com.FDO_Com GetFdoComTarget(gy* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		FDO_Com.FDO_Com result = (FDO_Com.FDO_Com)gcHandle.Target;
		return result;
	}

	internal static dh* GetStringVectorAllocator(cj* self)
	{
		return (dh*)self;
	}

	internal static void OrphanStringRange(cj* self, ao* first, ao* last)
	{
	}

	internal static gp* GetMapConstIteratorValue(gq* self)
	{
		return (gp*)(*(long*)self + 32L);
	}

	internal static hd* ReferenceSystemAllocatorFrom(ho* self)
	{
		return (hd*)self;
	}

	internal static hg* ListNodeAllocatorFrom(hp* self)
	{
		return (hg*)self;
	}

	internal static hh* LongAllocatorFrom(hq* self)
	{
		return (hh*)self;
	}

	internal static hs* GetLayerAllocator(gj* self)
	{
		return (hs*)self;
	}

	internal static void DestroyLayerRange(gj* self, CMapComLayerWrapper** _First, CMapComLayerWrapper** _Last)
	{
	}

	internal static hi* IntAllocatorFrom(ht* self)
	{
		return (hi*)self;
	}

	internal static void DestroyIntRange(gi* self, int* _First, int* _Last)
	{
	}

	internal static hl* IntTreeNodeAllocatorFrom(hu* self)
	{
		return (hl*)self;
	}

	/// <summary>
	/// Stores the node that btl returns, given self as node allocator, as the tree's first word;
	/// InitStringTreeHead does the same through btm.
	/// </summary>
	internal static void InitIntTreeHead(gv* self)
	{
		*(long*)self = (long)btl((hl*)self);
	}

	internal static hn* StringTreeNodeAllocatorFrom(hv* self)
	{
		return (hn*)self;
	}

	internal static void InitStringTreeHead(gw* self)
	{
		*(long*)self = (long)btm((hn*)self);
	}

	internal static dh* StringVectorAllocatorFrom(dp* self)
	{
		return (dh*)self;
	}

	internal static hs* LayerAllocatorFrom(hw* self)
	{
		return (hs*)self;
	}

	internal static CReferenceSystem* ForwardReferenceSystem(CReferenceSystem* _Arg)
	{
		return _Arg;
	}

	internal static CReferenceSystem* UnfancyReferenceSystem(CReferenceSystem* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Copy construction of an element goes through bne, while ConstructReferenceSystemMove uses
	/// cva.
	/// </summary>
	internal static void ConstructReferenceSystemCopy(hd* allocator, CReferenceSystem* _Ptr, CReferenceSystem* source)
	{
		bne(_Ptr, source);
	}

	internal static long* ForwardLong(long* _Arg)
	{
		return _Arg;
	}

	internal static long* UnfancyLong(long* _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Plain value copy; the allocator argument is not used, and ConstructInt behaves the same.
	/// </summary>
	internal static void ConstructLong(hh* allocator, long* _Ptr, long* source)
	{
		*_Ptr = *source;
	}

	internal static int* ForwardInt(int* _Arg)
	{
		return _Arg;
	}

	internal static int* MoveInt(int* _Arg)
	{
		return _Arg;
	}

	internal static int* UnfancyInt(int* _Ptr)
	{
		return _Ptr;
	}

	internal static void ConstructInt(hi* allocator, int* _Ptr, int* source)
	{
		*_Ptr = *source;
	}

	internal static hi* ForwardIntAllocator(hi* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Returns the old pointer and stores the new one in its place; every Exchange method below
	/// uses this order.
	/// </summary>
	internal static int* ExchangeIntPointer(int** _Val, void** _New_val)
	{
		int* result = *_Val;
		*_Val = (int*)*_New_val;
		return result;
	}

	internal static ao* ForwardString(ao* _Arg)
	{
		return _Arg;
	}

	internal static ao* ForwardStringConst(ao* _Arg)
	{
		return _Arg;
	}

	internal static ao* UnfancyString(ao* _Ptr)
	{
		return _Ptr;
	}

	internal static ao* MoveString(ao* _Arg)
	{
		return _Arg;
	}

	internal static gp* AddressOfMapValueRef(gp* _Val)
	{
		return _Val;
	}

	internal static hf* AddressOfList(hf* _Val)
	{
		return _Val;
	}

	internal static hf* AddressOfListConst(hf* _Val)
	{
		return _Val;
	}

	internal static hj* AddressOfIntTree(hj* _Val)
	{
		return _Val;
	}

	internal static ha* AddressOfStringTree(ha* _Val)
	{
		return _Val;
	}

	internal static void DestroyLayerPointers(CMapComLayerWrapper** _First, CMapComLayerWrapper** _Last, hs* _Al)
	{
	}

	internal static void DestroyInts(int* _First, int* _Last, hi* _Al)
	{
	}

	internal static void ReleaseIntNodeHolder(ij* self)
	{
		bvt((ik*)self);
	}

	internal static void RelocateReferenceSystems(gn* self, CReferenceSystem* _First, CReferenceSystem* _Last, CReferenceSystem* _Dest)
	{
		byy(_First, _Last, _Dest, (hd*)self);
	}

	/// <summary>
	/// Forwards to byy with self viewed as the element allocator and returns its result;
	/// RelocateReferenceSystems calls byy the same way and drops the result.
	/// </summary>
	internal static CReferenceSystem* MoveReferenceSystemsTo(gn* self, CReferenceSystem* _First, CReferenceSystem* _Last, CReferenceSystem* _Dest)
	{
		return byy(_First, _Last, _Dest, (hd*)self);
	}

	/// <summary>
	/// Largest element count whose size at 72 bytes each still fits in a ulong;
	/// AllocateReferenceSystems and ReferenceSystemBytes check the same bound.
	/// </summary>
	internal static ulong ReferenceSystemVectorMaxSize(gn* self)
	{
		return 256204778801521550UL;
	}

	internal static CReferenceSystem* AllocateReferenceSystems(hd* self, ulong _Count)
	{
		bool flag = _Count > 256204778801521550UL;
		if (flag)
		{
			bdj();
		}
		ulong num = _Count * 72UL;
		void* ptr;
		bool flag2 = num >= 4096UL;
		if (flag2)
		{
			ptr = bib(num);
		}
		else
		{
			bool flag3 = num != 0UL;
			if (flag3)
			{
				ptr = @new(num);
			}
			else
			{
				ptr = null;
			}
		}
		return (CReferenceSystem*)ptr;
	}

	internal static void DestroyLongRange(gl* self, long* _First, long* _Last)
	{
	}

	internal static void RelocateLongs(gl* self, long* _First, long* _Last, long* _Dest)
	{
		bzc(_First, _Last, _Dest, (hh*)self);
	}

	internal static long* MoveLongsTo(gl* self, long* _First, long* _Last, long* _Dest)
	{
		return bzc(_First, _Last, _Dest, (hh*)self);
	}

	internal static ulong LongVectorMaxSize(gl* self)
	{
		return 2305843009213693951UL;
	}

	internal static long* AllocateLongs(hh* self, ulong _Count)
	{
		bool flag = _Count > 2305843009213693951UL;
		if (flag)
		{
			bdj();
		}
		ulong num = _Count * 8UL;
		void* ptr;
		bool flag2 = num >= 4096UL;
		if (flag2)
		{
			ptr = bib(num);
		}
		else
		{
			bool flag3 = num != 0UL;
			if (flag3)
			{
				ptr = @new(num);
			}
			else
			{
				ptr = null;
			}
		}
		return (long*)ptr;
	}

	internal static ip* GetWideTree(iq* self)
	{
		return (ip*)self;
	}

	internal static ir* GetWideTreeNodeAllocator(iq* self)
	{
		return (ir*)self;
	}

	internal static void RelocateInts(gi* self, int* _First, int* _Last, int* _Dest)
	{
		bzg(_First, _Last, _Dest, (hi*)self);
	}

	internal static int* MoveIntsTo(gi* self, int* _First, int* _Last, int* _Dest)
	{
		return bzg(_First, _Last, _Dest, (hi*)self);
	}

	internal static ulong IntVectorMaxSize(gi* self)
	{
		return 4611686018427387903UL;
	}

	internal static int* AllocateInts(hi* self, ulong _Count)
	{
		bool flag = _Count > 4611686018427387903UL;
		if (flag)
		{
			bdj();
		}
		ulong num = _Count * 4UL;
		void* ptr;
		bool flag2 = num >= 4096UL;
		if (flag2)
		{
			ptr = bib(num);
		}
		else
		{
			bool flag3 = num != 0UL;
			if (flag3)
			{
				ptr = @new(num);
			}
			else
			{
				ptr = null;
			}
		}
		return (int*)ptr;
	}

	internal static hi* IntAllocatorSelf(hi* self)
	{
		return self;
	}

	/// <summary>
	/// Plain less-than on the two ints, so IntLess(&amp;2,&amp;5) is true and
	/// IntLess(&amp;5,&amp;5) is false; the comparator argument is not read.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IntLess(hm* self, int* _Left, int* _Right)
	{
		return *_Left < *_Right;
	}

	internal static hj* GetIntTreeConst(gv* self)
	{
		return (hj*)self;
	}

	internal static hm* GetIntTreeComparator(gv* self)
	{
		return (hm*)self;
	}

	internal static hk* AllocateIntTreeNodes(hl* self, ulong _Count)
	{
		bool flag = _Count > 461168601842738790UL;
		if (flag)
		{
			bdj();
		}
		ulong num = _Count * 40UL;
		void* ptr;
		bool flag2 = num >= 4096UL;
		if (flag2)
		{
			ptr = bib(num);
		}
		else
		{
			bool flag3 = num != 0UL;
			if (flag3)
			{
				ptr = @new(num);
			}
			else
			{
				ptr = null;
			}
		}
		return (hk*)ptr;
	}

	internal static ha* GetStringTreeConst(gw* self)
	{
		return (ha*)self;
	}

	/// <summary>
	/// 72-byte nodes, with the same bound and threshold as AllocateReferenceSystems.
	/// </summary>
	internal static gz* AllocateStringTreeNodes(hn* self, ulong _Count)
	{
		bool flag = _Count > 256204778801521550UL;
		if (flag)
		{
			bdj();
		}
		ulong num = _Count * 72UL;
		void* ptr;
		bool flag2 = num >= 4096UL;
		if (flag2)
		{
			ptr = bib(num);
		}
		else
		{
			bool flag3 = num != 0UL;
			if (flag3)
			{
				ptr = @new(num);
			}
			else
			{
				ptr = null;
			}
		}
		return (gz*)ptr;
	}

	internal static void RelocateStrings(cj* self, ao* _First, ao* _Last, ao* _Dest)
	{
		bzm(_First, _Last, _Dest, (dh*)self);
	}

	internal static ao* MoveStringsTo(cj* self, ao* _First, ao* _Last, ao* _Dest)
	{
		return bzm(_First, _Last, _Dest, (dh*)self);
	}

	/// <summary>
	/// Bound chosen so count*32 can't exceed ulong: the largest allowed count times 32 is 32 below
	/// 2^64.
	/// </summary>
	internal static ulong StringVectorMaxSize(cj* self)
	{
		return 576460752303423487UL;
	}

	internal static ao* AllocateStrings(dh* self, ulong _Count)
	{
		bool flag = _Count > 576460752303423487UL;
		if (flag)
		{
			bdj();
		}
		ulong num = _Count * 32UL;
		void* ptr;
		bool flag2 = num >= 4096UL;
		if (flag2)
		{
			ptr = bib(num);
		}
		else
		{
			bool flag3 = num != 0UL;
			if (flag3)
			{
				ptr = @new(num);
			}
			else
			{
				ptr = null;
			}
		}
		return (ao*)ptr;
	}

	internal static dh* StringAllocatorSelf(dh* self)
	{
		return self;
	}

	internal static void ReleaseStringNodeHolder(iu* self)
	{
		bvs((ii*)self);
	}

	internal static void ReleaseIntNodeHolder(iv* self)
	{
		bvt((ik*)self);
	}

	internal static void ReleaseListNodeHolder(iw* self)
	{
		bvu((im*)self);
	}

	internal static hd* GetReferenceSystemAllocatorConst(gn* self)
	{
		return (hd*)self;
	}

	/// <summary>
	/// The std.bi argument only selects this overload; it forwards to byy exactly as the untagged
	/// overload does.
	/// </summary>
	internal static void RelocateReferenceSystems(gn* self, CReferenceSystem* _First, CReferenceSystem* _Last, CReferenceSystem* _Dest, std.bi tag)
	{
		byy(_First, _Last, _Dest, (hd*)self);
	}

	internal static ulong ReferenceSystemAllocatorMaxSize(hd* allocator)
	{
		return 256204778801521550UL;
	}

	internal static hh* GetLongAllocatorConst(gl* self)
	{
		return (hh*)self;
	}

	internal static void RelocateLongs(gl* self, long* _First, long* _Last, long* _Dest, std.bi tag)
	{
		bzc(_First, _Last, _Dest, (hh*)self);
	}

	internal static ulong LongAllocatorMaxSize(hh* allocator)
	{
		return 2305843009213693951UL;
	}

	internal static ir* WideTreeNodeAllocatorFrom(ix* self)
	{
		return (ir*)self;
	}

	/// <summary>
	/// Upper bound on node count for 88-byte nodes, matching the check in AllocateWideTreeNodes and
	/// WideTreeNodeBytes.
	/// </summary>
	internal static ulong WideTreeMaxSize(iq* self)
	{
		return 209622091746699450UL;
	}

	internal static hi* GetIntAllocatorConst(gi* self)
	{
		return (hi*)self;
	}

	internal static void RelocateInts(gi* self, int* _First, int* _Last, int* _Dest, std.bi tag)
	{
		bzg(_First, _Last, _Dest, (hi*)self);
	}

	internal static ulong IntAllocatorMaxSize(hi* allocator)
	{
		return 4611686018427387903UL;
	}

	internal static hm* IntComparatorFrom(ie* self)
	{
		return (hm*)self;
	}

	internal static ulong IntTreeMaxSize(gv* self)
	{
		return 461168601842738790UL;
	}

	internal static ulong StringTreeMaxSize(gw* self)
	{
		return 256204778801521550UL;
	}

	internal static dh* GetStringVectorAllocatorConst(cj* self)
	{
		return (dh*)self;
	}

	internal static void RelocateStrings(cj* self, ao* _First, ao* _Last, ao* _Dest, std.bi tag)
	{
		bzm(_First, _Last, _Dest, (dh*)self);
	}

	internal static ulong StringAllocatorMaxSize(dh* allocator)
	{
		return 576460752303423487UL;
	}

	internal static hd* ReferenceSystemAllocatorFromConst(ho* self)
	{
		return (hd*)self;
	}

	internal static hh* LongAllocatorFromConst(hq* self)
	{
		return (hh*)self;
	}

	internal static ir* GetWideTreeNodeAllocatorConst(iq* self)
	{
		return (ir*)self;
	}

	internal static ulong WideTreeNodeAllocatorMaxSize(ir* allocator)
	{
		return 209622091746699450UL;
	}

	internal static hi* IntAllocatorFromConst(ht* self)
	{
		return (hi*)self;
	}

	internal static hl* GetIntTreeNodeAllocatorConst(gv* self)
	{
		return (hl*)self;
	}

	internal static ulong IntTreeNodeAllocatorMaxSize(hl* allocator)
	{
		return 461168601842738790UL;
	}

	internal static hn* GetStringTreeNodeAllocatorConst(gw* self)
	{
		return (hn*)self;
	}

	internal static ulong StringTreeNodeAllocatorMaxSize(hn* allocator)
	{
		return 256204778801521550UL;
	}

	internal static dh* StringVectorAllocatorFromConst(dp* self)
	{
		return (dh*)self;
	}

	internal static ir* WideTreeNodeAllocatorFromConst(ix* self)
	{
		return (ir*)self;
	}

	internal static hl* IntTreeNodeAllocatorFromConst(hu* self)
	{
		return (hl*)self;
	}

	internal static hn* StringTreeNodeAllocatorFromConst(hv* self)
	{
		return (hn*)self;
	}

	internal static void* VoidifyReferenceSystem(CReferenceSystem* _It)
	{
		return (void*)_It;
	}

	/// <summary>
	/// Frees the node as an 88-byte block through the sized delete.
	/// </summary>
	internal static void DeallocateListNode(hg* _Al, he* _Ptr)
	{
		delete((void*)_Ptr, 88UL);
	}

	internal static void* VoidifyLong(long* _It)
	{
		return (void*)_It;
	}

	/// <summary>
	/// Stores the address of value, not a copy, so the tuple refers to the caller's string for as
	/// long as it is used.
	/// </summary>
	internal static jc* ConstructStringTuple(jc* self, ao* value)
	{
		*(ao**)self = value;
		return self;
	}

	internal static cg* ForwardTag(cg* self)
	{
		return self;
	}

	internal static void* VoidifyInt(int* _It)
	{
		return (void*)_It;
	}

	internal static hi* MoveIntAllocator(hi* _Arg)
	{
		return _Arg;
	}

	internal static int** ForwardIntPointer(int** _Arg)
	{
		return _Arg;
	}

	internal static int* GetIntValue(je* _Val)
	{
		return (int*)_Val;
	}

	internal static int* ForwardIntRef(int* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same as ConstructStringTuple: only the int's address is kept.
	/// </summary>
	internal static jf* ConstructIntTuple(jf* self, int* value)
	{
		*(int**)self = value;
		return self;
	}

	internal static hk* ExchangeIntTreeNode(hk** _Val, hk** _New_val)
	{
		hk* result = *_Val;
		*_Val = *_New_val;
		return result;
	}

	/// <summary>
	/// Frees 40 bytes, the node size AllocateIntTreeNodes multiplies by; FreeIntTreeNode is
	/// identical.
	/// </summary>
	internal static void DeallocateIntTreeNode(hl* _Al, hk* _Ptr)
	{
		delete((void*)_Ptr, 40UL);
	}

	internal static void FreeIntTreeNode(hl* _Al, hk* _Ptr)
	{
		delete((void*)_Ptr, 40UL);
	}

	internal static gz* ExchangeStringTreeNode(gz** _Val, gz** _New_val)
	{
		gz* result = *_Val;
		*_Val = *_New_val;
		return result;
	}

	/// <summary>
	/// Frees 72 bytes, matching the node size in AllocateStringTreeNodes.
	/// </summary>
	internal static void DeallocateStringTreeNode(hn* _Al, gz* _Ptr)
	{
		delete((void*)_Ptr, 72UL);
	}

	internal static void* VoidifyString(ao* _It)
	{
		return (void*)_It;
	}

	internal static hm* ForwardIntComparator(hm* _Arg)
	{
		return _Arg;
	}

	internal static _Zero_then_variadic_args_t* ForwardZeroArgsTag(_Zero_then_variadic_args_t* _Arg)
	{
		return _Arg;
	}

	internal static dg* ForwardStringLess(dg* _Arg)
	{
		return _Arg;
	}

	internal static void ConstructIntTreeNodePointer(hk** _Obj, hk** source)
	{
		*_Obj = *source;
	}

	internal static void ConstructStringTreeNodePointer(gz** _Obj, gz** source)
	{
		*_Obj = *source;
	}

	internal static void DestroyStringTreeNodePointer(gz** _Obj)
	{
	}

	internal static gz* ExchangeStringTreeNode(gz** _Val, void** _New_val)
	{
		gz* result = *_Val;
		*_Val = (gz*)*_New_val;
		return result;
	}

	internal static void DestroyIntTreeNodePointer(hk** _Obj)
	{
	}

	internal static je* AddressOfIntNodeValue(je* _Val)
	{
		return _Val;
	}

	internal static void DestroyIntNodeValue(hl* allocator, je* _Ptr)
	{
	}

	internal static hk* ExchangeIntTreeNode(hk** _Val, void** _New_val)
	{
		hk* result = *_Val;
		*_Val = (hk*)*_New_val;
		return result;
	}

	internal static void DestroyWideTreeNodePointer(io** _Obj)
	{
	}

	internal static jh* AddressOfWideNodeValue(jh* _Val)
	{
		return _Val;
	}

	internal static io* ExchangeWideTreeNode(io** _Val, void** _New_val)
	{
		io* result = *_Val;
		*_Val = (io*)*_New_val;
		return result;
	}

	internal static CReferenceSystem* UnwrapReferenceSystemIterator(CReferenceSystem** _It)
	{
		return *_It;
	}

	/// <summary>
	/// Byte count for _Count elements of 72 bytes, with bdj called first for counts above the
	/// bound, so 10 elements give 720. LongBytes, IntBytes, IntTreeNodeBytes, StringBytes and
	/// WideTreeNodeBytes follow the same scheme with their own sizes.
	/// </summary>
	internal static ulong ReferenceSystemBytes(ulong _Count)
	{
		bool flag = _Count > 256204778801521550UL;
		if (flag)
		{
			bdj();
		}
		return _Count * 72UL;
	}

	internal static void DestroyLongs(long* _First, long* _Last, hh* _Al)
	{
	}

	internal static long* UnwrapLongIterator(long** _It)
	{
		return *_It;
	}

	internal static ulong LongBytes(ulong _Count)
	{
		bool flag = _Count > 2305843009213693951UL;
		if (flag)
		{
			bdj();
		}
		return _Count * 8UL;
	}

	internal static ip* AddressOfWideTree(ip* _Val)
	{
		return _Val;
	}

	internal static int* UnwrapIntIterator(int** _It)
	{
		return *_It;
	}

	internal static ulong IntBytes(ulong _Count)
	{
		bool flag = _Count > 4611686018427387903UL;
		if (flag)
		{
			bdj();
		}
		return _Count * 4UL;
	}

	internal static hj* IntTreeSelf(hj* _Val)
	{
		return _Val;
	}

	internal static ulong IntTreeNodeBytes(ulong _Count)
	{
		bool flag = _Count > 461168601842738790UL;
		if (flag)
		{
			bdj();
		}
		return _Count * 40UL;
	}

	internal static ha* StringTreeSelf(ha* _Val)
	{
		return _Val;
	}

	internal static ao* UnwrapStringIterator(ao** _It)
	{
		return *_It;
	}

	internal static ulong StringBytes(ulong _Count)
	{
		bool flag = _Count > 576460752303423487UL;
		if (flag)
		{
			bdj();
		}
		return _Count * 32UL;
	}

	internal static void DestroyIntTreeTempNode(ji* self)
	{
	}

	internal static void DestroyStringTreeTempNode(jj* self)
	{
	}

	internal static ip* GetWideTreeConst(iq* self)
	{
		return (ip*)self;
	}

	internal static jm* GetWideTreeComparator(iq* self)
	{
		return (jm*)self;
	}

	internal static hl* IntTreeNodeAllocatorSelf(hl* self)
	{
		return self;
	}

	internal static dg* GetStringTreeComparator(gw* self)
	{
		return (dg*)self;
	}

	internal static hn* StringTreeNodeAllocatorSelf(hn* self)
	{
		return self;
	}

	/// <summary>
	/// True only when ccw returns a negative value. The other StringLess overloads use the same
	/// test, so equal strings give false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool StringLess(dg* self, ao* _Left, ao* _Right)
	{
		return ccw(_Left, _Right) < 0;
	}

	internal static jm* WideTreeComparatorFrom(jn* self)
	{
		return (jm*)self;
	}

	internal static dg* StringComparatorFrom(ig* self)
	{
		return (dg*)self;
	}

	internal static io* AllocateWideTreeNodes(ir* self, ulong _Count)
	{
		bool flag = _Count > 209622091746699450UL;
		if (flag)
		{
			bdj();
		}
		ulong num = _Count * 88UL;
		void* ptr;
		bool flag2 = num >= 4096UL;
		if (flag2)
		{
			ptr = bib(num);
		}
		else
		{
			bool flag3 = num != 0UL;
			if (flag3)
			{
				ptr = @new(num);
			}
			else
			{
				ptr = null;
			}
		}
		return (io*)ptr;
	}

	internal static he* ExchangeListNode(he** _Val, he** _New_val)
	{
		he* result = *_Val;
		*_Val = *_New_val;
		return result;
	}

	internal static void DestroyListNodePointer(he** _Obj)
	{
	}

	/// <summary>
	/// The key sits at the start of the node value, so the value address is reused as the key
	/// address; GetMapValueKey does the same.
	/// </summary>
	internal static ao* GetWideNodeKey(jh* _Val)
	{
		return (ao*)_Val;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool StringLess(ao* _Left, ao* _Right)
	{
		return ccw(_Left, _Right) < 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool StringLess(jm* self, ao* _Left, ao* _Right)
	{
		return ccw(_Left, _Right) < 0;
	}

	internal static io** ForwardWideTreeNodePointer(io** _Arg)
	{
		return _Arg;
	}

	internal static bool* ForwardBool(bool* _Arg)
	{
		return _Arg;
	}

	internal static jc* ConstructStringTupleArg(jc* self, ao* _This_arg)
	{
		*(ao**)self = _This_arg;
		return self;
	}

	internal static piecewise_construct_t* ForwardPiecewise(piecewise_construct_t* _Arg)
	{
		return _Arg;
	}

	internal static jc* ForwardStringTuple(jc* _Arg)
	{
		return _Arg;
	}

	internal static cg* MoveTag(cg* _Arg)
	{
		return _Arg;
	}

	internal static void ConstructWideTreeNodePointer(io** _Obj, io** source)
	{
		*_Obj = *source;
	}

	internal static io** MoveWideTreeNodePointer(io** _Arg)
	{
		return _Arg;
	}

	internal static hk** ForwardIntTreeNodePointer(hk** _Arg)
	{
		return _Arg;
	}

	internal static jf* ConstructIntTupleArg(jf* self, int* _This_arg)
	{
		*(int**)self = _This_arg;
		return self;
	}

	internal static jf* ForwardIntTuple(jf* _Arg)
	{
		return _Arg;
	}

	internal static void CopyIntTreeNodePointer(hk** _Obj, hk** source)
	{
		*_Obj = *source;
	}

	internal static hk** MoveIntTreeNodePointer(hk** _Arg)
	{
		return _Arg;
	}

	internal static ao* GetMapValueKey(gp* _Val)
	{
		return (ao*)_Val;
	}

	internal static gz** ForwardStringTreeNodePointer(gz** _Arg)
	{
		return _Arg;
	}

	internal static void CopyStringTreeNodePointer(gz** _Obj, gz** source)
	{
		*_Obj = *source;
	}

	internal static gz** MoveStringTreeNodePointer(gz** _Arg)
	{
		return _Arg;
	}

	internal static hk** AddressOfIntTreeNodePointer(hk** _Val)
	{
		return _Val;
	}

	internal static void* VoidifyIntTreeNodePointer(hk** _It)
	{
		return (void*)_It;
	}

	internal static gz** AddressOfStringTreeNodePointer(gz** _Val)
	{
		return _Val;
	}

	internal static void* VoidifyStringTreeNodePointer(gz** _It)
	{
		return (void*)_It;
	}

	/// <summary>
	/// Calls ccv with 0 on the element; the allocator argument is not used.
	/// </summary>
	internal static void DestroyReferenceSystem(hd* allocator, CReferenceSystem* _Ptr)
	{
		ccv(_Ptr, 0U);
	}

	internal static CReferenceSystem* MoveReferenceSystem(CReferenceSystem* _Arg)
	{
		return _Arg;
	}

	internal static long* MoveLong(long* _Arg)
	{
		return _Arg;
	}

	internal static long* GetLongPointer(long** _Val)
	{
		return *_Val;
	}

	internal static int* GetIntPointer(int** _Val)
	{
		return *_Val;
	}

	internal static ip* AddressOfWideTreeConst(ip* _Val)
	{
		return _Val;
	}

	internal static ulong WideTreeNodeBytes(ulong _Count)
	{
		bool flag = _Count > 209622091746699450UL;
		if (flag)
		{
			bdj();
		}
		return _Count * 88UL;
	}

	internal static gs* AddressOfListValue(gs* _Val)
	{
		return _Val;
	}

	internal static jc* ConstructStringTuple(jc* self, _Exact_args_t exactArgs, ao* _This_arg)
	{
		*(ao**)self = _This_arg;
		return self;
	}

	internal static void* VoidifyWideNodeValue(jh* _It)
	{
		return (void*)_It;
	}

	internal static io** AddressOfWideTreeNodePointer(io** _Val)
	{
		return _Val;
	}

	internal static void* VoidifyWideTreeNodePointer(io** _It)
	{
		return (void*)_It;
	}

	internal static io** ForwardWideTreeNodePointerRef(io** _Arg)
	{
		return _Arg;
	}

	internal static jf* ConstructIntTuple(jf* self, _Exact_args_t exactArgs, int* _This_arg)
	{
		*(int**)self = _This_arg;
		return self;
	}

	internal static void* VoidifyIntNodeValue(je* _It)
	{
		return (void*)_It;
	}

	internal static hk** ForwardIntTreeNodePointerRef(hk** _Arg)
	{
		return _Arg;
	}

	internal static void* VoidifyMapValue(gp* _It)
	{
		return (void*)_It;
	}

	internal static gz** ForwardStringTreeNodePointerRef(gz** _Arg)
	{
		return _Arg;
	}

	internal static CReferenceSystem* ForwardReferenceSystemRef(CReferenceSystem* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Moves an element through cva; the allocator argument is not used.
	/// </summary>
	internal static void ConstructReferenceSystemMove(hd* allocator, CReferenceSystem* _Ptr, CReferenceSystem* source)
	{
		cva(_Ptr, source);
	}

	internal static long* ForwardLongRef(long* _Arg)
	{
		return _Arg;
	}

	internal static void ConstructLongMove(hh* allocator, long* _Ptr, long* source)
	{
		*_Ptr = *source;
	}

	internal static cg* ConstructTag(cg* self, _Exact_args_t exactArgs)
	{
		return self;
	}

	internal static jq* ConstructStringTupleLeaf(jq* self, ao* _Arg)
	{
		*(ao**)self = _Arg;
		return self;
	}

	/// <summary>
	/// Returns the stored string address, the counterpart of ConstructStringTuple; GetIntTupleItem
	/// does the same for int tuples.
	/// </summary>
	internal static ao* GetStringTupleItem(jc* _Tuple)
	{
		return *(ao**)_Tuple;
	}

	internal static jr* ConstructIntTupleLeaf(jr* self, int* _Arg)
	{
		*(int**)self = _Arg;
		return self;
	}

	internal static int* GetIntTupleItem(jf* _Tuple)
	{
		return *(int**)_Tuple;
	}

	internal static jc* MoveStringTuple(jc* _Arg)
	{
		return _Arg;
	}

	internal static jf* MoveIntTuple(jf* _Arg)
	{
		return _Arg;
	}

	internal static void* @new(ulong size, void* _Where, e.__clr_placement_new_t placement)
	{
		return _Where;
	}

	/// <summary>
	/// 16-byte block constructed by ceg, with the same free-on-throw and message-box handling as
	/// the other factories.
	/// </summary>
	internal static CMapComReferenceSystemWrapper* newMapComReferenceSystemWrapper()
	{
		try
		{
			CMapComReferenceSystemImpl* ptr = (CMapComReferenceSystemImpl*)@new(16UL);
			CMapComReferenceSystemImpl* impl;
			bool constructed = false;
			try
			{
				if (ptr != null)
				{
					impl = ceg(ptr);
				}
				else
				{
					impl = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					delete((void*)ptr, 16UL);
				}
			}
			return (CMapComReferenceSystemWrapper*)impl;
		}
		catch (Exception ex)
		{
			MessageBox.Show(string.Format("MapComMgd::CMapComReferenceSystemImpl() Exception: {0}", ex.Message));
			return null;
		}
	}

	/// <summary>
	/// Same GCHandle pattern with a ReferenceSystem target: InitReferenceSystemHandle must run
	/// first and FreeReferenceSystemHandle last.
	/// </summary>
	[SecuritySafeCritical]
	internal static ReferenceSystem GetReferenceSystem(kk* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		ReferenceSystem result = (ReferenceSystem)gcHandle.Target;
		return result;
	}

	internal static kk* AssignReferenceSystem(kk* self, kk* other)
	{
		ReferenceSystem target = GetReferenceSystemTarget(other);
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = target;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static kk* AssignReferenceSystem(kk* self, ReferenceSystem value)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = value;
		return self;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void FreeReferenceSystemHandle(kk* self)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Free();
		*(long*)self = 0L;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static kk* InitReferenceSystemHandle(kk* self)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(void**)self = intPtr.ToPointer();
		return self;
	}

	[SecuritySafeCritical]
	internal static ReferenceSystem GetReferenceSystemTarget(kk* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		ReferenceSystem result = (ReferenceSystem)gcHandle.Target;
		return result;
	}

	internal static void* @new(ulong size, void* _Where, l.__clr_placement_new_t placement)
	{
		return _Where;
	}

	/// <summary>
	/// 16-byte block constructed by ceu; any exception shows a message box and returns null.
	/// </summary>
	internal static CMapComSelectionFiltersWrapper* newMapComSelectionFiltersWrapper()
	{
		try
		{
			CMapComSelectionFiltersImpl* ptr = (CMapComSelectionFiltersImpl*)@new(16UL);
			CMapComSelectionFiltersImpl* impl;
			bool constructed = false;
			try
			{
				if (ptr != null)
				{
					impl = ceu(ptr);
				}
				else
				{
					impl = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					delete((void*)ptr, 16UL);
				}
			}
			return (CMapComSelectionFiltersWrapper*)impl;
		}
		catch (Exception ex)
		{
			MessageBox.Show(string.Format("MapComMgd::CMapComSelectionFiltersImpl() Exception: {0}", ex.Message));
			return null;
		}
	}

	/// <summary>
	/// Reads the handle target the same way as GetSelectionFilters.
	/// </summary>
	[SecuritySafeCritical]
	internal static SelectionFilterDefinitions GetSelectionFiltersTarget(gu* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		SelectionFilterDefinitions result = (SelectionFilterDefinitions)gcHandle.Target;
		return result;
	}

	/// <summary>
	/// Overload comparing against a raw char pointer, also through bhs.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool StringEquals(ao* _Left, char* _Right)
	{
		return bhs(_Left, _Right);
	}

	internal static void* @new(ulong size, void* _Where, c.__clr_placement_new_t placement)
	{
		return _Where;
	}

	/// <summary>
	/// 16-byte block constructed by cff; the block is freed if cff throws, and null is returned
	/// after the message box.
	/// </summary>
	internal static CMapComSourceWrapper* newMapComSourceWrapper()
	{
		try
		{
			CMapComSourceImpl* ptr = (CMapComSourceImpl*)@new(16UL);
			CMapComSourceImpl* impl;
			bool constructed = false;
			try
			{
				if (ptr != null)
				{
					impl = cff(ptr);
				}
				else
				{
					impl = null;
				}
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					delete((void*)ptr, 16UL);
				}
			}
			return (CMapComSourceWrapper*)impl;
		}
		catch (Exception ex)
		{
			MessageBox.Show(string.Format("MapComMgd::newMapComSourceWrapper() Exception: {0}", ex.Message));
			return null;
		}
	}

	[SecuritySafeCritical]
	internal static MapComSource GetMapComSourceTarget(cm* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		MapComSource result = (MapComSource)gcHandle.Target;
		return result;
	}

	/// <summary>
	/// Must run before GetMapComSource or either AssignMapComSource on the same struct.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static cm* InitMapComSourceHandle(cm* self)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(void**)self = intPtr.ToPointer();
		return self;
	}

	internal static void* @new(ulong size, void* _Where, h.__clr_placement_new_t placement)
	{
		return _Where;
	}

	/// <summary>
	/// Widens count to ulong and forwards to the ulong overload with the same element size and
	/// destructor.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
	{
		Module1.__ehvec_dtor(ptr, size, (ulong)count, destructor);
	}

	/// <summary>
	/// Used when cleanup after a failed load also fails: both exceptions travel in one
	/// ModuleLoadExceptionHandlerException. nestedException is null when the second failure was not
	/// an Exception.
	/// </summary>
	internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowModuleLoadException(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Adds handler to the module uninitializer list; InitializeUninitializer uses it to hook
	/// DomainUnload.
	/// </summary>
	internal static void RegisterModuleUninitializer(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Returns false while __scrt_native_dllmain_reason is 0 or 1, and true for every other value.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		uint reason = __scrt_native_dllmain_reason;
		switch (reason)
		{
			case 0U:
			case 1U:
				return false;
		}
		return true;
	}

	/// <summary>
	/// Does no work apart from the KeepAlive call and always returns 0.
	/// </summary>
	[SecuritySafeCritical]
	internal static int AppDomainCallbackNoop(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// Initialization is needed when cgs() holds and azp is false. Failing that, it is needed only
	/// when cgt() holds, azv is false and the native start-up state is still uninitialized.
	/// </summary>
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsInitializationNeeded()
	{
		int result;
		bool flag = cgs() && !Module1.azp;
		if (flag)
		{
			result = 1;
		}
		else
		{
			bool flag2 = cgt() && !azv;
			result = ((flag2 && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized) ? 1 : 0);
		}
		return result != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool GetInitializedFlag()
	{
		return azn;
	}

	/// <summary>
	/// The Reset methods from here on put each state field back to its starting value: 0, false or
	/// Progress.NotStarted.
	/// </summary>
	internal static void ResetInitialized()
	{
		Initialized = 0;
	}

	internal static void ResetUninitialized()
	{
		Uninitialized = 0;
	}

	internal static void ResetIsDefaultDomain()
	{
		IsDefaultDomain = false;
	}

	internal static void ResetProcessInitProgress()
	{
		ProcessInitProgress = Progress.NotStarted;
	}

	internal static void ResetVtableInitProgress()
	{
		VtableInitProgress = Progress.NotStarted;
	}

	internal static void ResetAppDomainInitProgress()
	{
		AppDomainInitProgress = Progress.NotStarted;
	}

	internal static void ResetNativeInitProgress()
	{
		NativeInitProgress = Progress.NotStarted;
	}

	/// <summary>
	/// Sets the error message before calling cgw, so any ModuleLoadException later built from
	/// GetErrorMessage names this step.
	/// </summary>
	[SecuritySafeCritical]
	internal static void InitializeDefaultAppDomain(LanguageSupport* self)
	{
		SetErrorMessage((lb*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		cgw();
	}

	/// <summary>
	/// Same message-first order as InitializeDefaultAppDomain, then registers DomainUnload for
	/// unload events.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void InitializeUninitializer(LanguageSupport* self)
	{
		SetErrorMessage((lb*)self, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(new EventHandler(DomainUnload));
	}

	[SecurityCritical]
	internal static void RunAppExitCallbacks()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs _exit_callback, then clears azp and azv. If azs is set it also calls _cexit, returns
	/// the native start-up state to uninitialized and clears azs, so that part runs at most once
	/// per setting of azs. Always returns 0.
	/// </summary>
	[SecurityCritical]
	internal static int NativeExitCallback(void* cookie)
	{
		_exit_callback();
		Module1.azp = false;
		bool flag = azs;
		if (flag)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
			azs = false;
		}
		azv = false;
		return 0;
	}

	/// <summary>
	/// Runs at most once while Uninitialized stays 1: Interlocked.Exchange sets it, and only the
	/// caller that saw 0 continues. It decrements azq, runs the app exit callbacks, and calls chn
	/// only if that decrement reached 0. With azq at 2, for example, the first unload leaves 1 and
	/// skips chn.
	/// </summary>
	[SecurityCritical]
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void DomainUnload(object sender, EventArgs e)
	{
		bool flag = Initialized != 0;
		if (flag)
		{
			bool flag2 = Interlocked.Exchange(ref Uninitialized, 1) == 0;
			if (flag2)
			{
				bool flag3 = Interlocked.Decrement(ref azq) == 0;
				RunAppExitCallbacks();
				if (flag3)
				{
					chn();
				}
			}
		}
	}

	/// <summary>
	/// Takes back the azq increment from InitializeLanguageSupport after a failed load, in the same
	/// decrement-then-callbacks order as DomainUnload. Any exception here is rethrown together with
	/// innerException, so the caller sees both failures.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void Cleanup(LanguageSupport* self, Exception innerException)
	{
		try
		{
			bool flag = Interlocked.Decrement(ref azq) == 0;
			RunAppExitCallbacks();
			if (flag)
			{
				chn();
			}
		}
		catch (Exception ex)
		{
			ThrowNestedModuleLoadException(innerException, ex);
		}
		catch
		{
			ThrowNestedModuleLoadException(innerException, null);
		}
	}

	/// <summary>
	/// Gives the LanguageSupport its error-message GCHandle. DestroyLanguageSupport frees it, and
	/// SetErrorMessage is only valid between the two.
	/// </summary>
	[SecurityCritical]
	internal static LanguageSupport* ConstructLanguageSupport(LanguageSupport* self)
	{
		InitErrorMessageHandle((lb*)self);
		return self;
	}

	[SecurityCritical]
	internal static void DestroyLanguageSupport(LanguageSupport* self)
	{
		FreeErrorMessageHandle((lb*)self);
	}

	/// <summary>
	/// Stores a default error message, then increments azq inside the finally block of an empty try
	/// in a constrained region, so the increment and flag = true can't be split by an asynchronous
	/// abort. chk then does the main work. On failure, Cleanup runs only if flag shows the
	/// increment happened. A ModuleLoadException then carries whatever message is current at that
	/// moment, which later steps may have replaced.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal static void InitializeLanguageSupport(LanguageSupport* self)
	{
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetErrorMessage((lb*)self, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref azq);
				flag = true;
			}
			chk(self);
		}
		catch (Exception ex)
		{
			if (flag)
			{
				Cleanup(self, ex);
			}
			ThrowModuleLoadException(GetErrorMessage((lb*)self), ex);
		}
		catch
		{
			if (flag)
			{
				Cleanup(self, null);
			}
			ThrowModuleLoadException(GetErrorMessage((lb*)self), null);
		}
	}

	/// <summary>
	/// The message lives behind a GCHandle in self's first word; InitErrorMessageHandle must run
	/// first.
	/// </summary>
	[SecuritySafeCritical]
	internal static string GetErrorMessage(lb* self)
	{
		IntPtr intPtr = new IntPtr(*(long*)self);
		GCHandle gcHandle = (GCHandle)intPtr;
		string result = (string)gcHandle.Target;
		return result;
	}

	/// <summary>
	/// Replaces the target of the existing handle, so each phase can overwrite the message without
	/// allocating a handle.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static lb* SetErrorMessage(lb* self, string value)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Target = value;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void FreeErrorMessageHandle(lb* self)
	{
		GCHandle gcHandle = (GCHandle)new IntPtr(*(long*)self);
		gcHandle.Free();
		*(long*)self = 0L;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static lb* InitErrorMessageHandle(lb* self)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(void**)self = intPtr.ToPointer();
		return self;
	}

	/// <summary>
	/// Returns the lock's GCHandle boxed as a ValueType, or null when LockHandle holds nothing.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static ValueType GetLock()
	{
		bool flag = LockHandle != null;
		if (flag)
		{
			IntPtr value = new IntPtr(LockHandle);
			return GCHandle.FromIntPtr(value);
		}
		return null;
	}

	/// <summary>
	/// Clears LockHandle before passing value to chz.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void SetLock(object value)
	{
		LockHandle = null;
		chz(value);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool LockExists()
	{
		int result;
		bool flag = cia() == null;
		if (flag)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result != 0;
	}

	/// <summary>
	/// When no lock exists, a new object is installed and the count restarts at 0 before the
	/// increment, so the first caller leaves LockRefCount at 1.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void AddLockRef()
	{
		bool flag = !LockExists();
		if (flag)
		{
			SetLock(new object());
			LockRefCount = 0;
		}
		LockRefCount++;
	}

	/// <summary>
	/// Decrements the count and calls cib on reaching 0; calls must be paired with AddLockRef.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ReleaseLockRef()
	{
		LockRefCount--;
		bool flag = LockRefCount == 0;
		if (flag)
		{
			cib();
		}
	}

	/// <summary>
	/// Monitor.Enter on the object that cia returns, which throws if that object is null;
	/// TryEnterLock checks LockExists first.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void EnterLock()
	{
		Monitor.Enter(cia());
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ExitLock()
	{
		Monitor.Exit(cia());
	}

	/// <summary>
	/// Enters only when LockExists is true and reports whether it did, so a caller should exit only
	/// after a true result.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterLock()
	{
		bool result = false;
		bool flag = LockExists();
		if (flag)
		{
			EnterLock();
			result = true;
		}
		return result;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryExitLock()
	{
		bool result = false;
		bool flag = LockExists();
		if (flag)
		{
			ExitLock();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Takes a reference through AddLockRef and reports whether a lock object is now present.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool InitializeLock()
	{
		AddLockRef();
		return LockExists();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void UninitializeLock()
	{
		ReleaseLockRef();
	}

	/// <summary>
	/// When InitializeLock succeeds, allocates 256 bytes of unmanaged memory as the exit table and
	/// stores its start, encoded by EncodePointer, in bbp. It sets bbt to the same value and
	/// records a capacity of 32, the number of 8-byte entries that fit. Returns 1 on that path and
	/// 0 when no lock is reported.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static int _initatexit_m()
	{
		bool flag = InitializeLock();
		int result = 0;
		bool flag2 = flag == true;
		if (flag2)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			Module1.bbp = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			bbt = Module1.bbp;
			Module1.bbq = 32UL;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same table set-up for the app-domain fields, but it returns 1 even when InitializeLock
	/// reports no lock, leaving the table fields untouched in that case.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static int _initatexit_app_domain()
	{
		bool flag = InitializeLock();
		bool flag2 = flag == true;
		if (flag2)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			Module1.__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = Module1.__onexitbegin_app_domain;
			__exit_list_size_app_domain = 32UL;
		}
		return 1;
	}

	/// <summary>
	/// Handle of the module that defines ThisModule, used by ResolveMethodPointer to resolve
	/// metadata tokens.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer value as a metadata token: its low 32 bits are resolved to a method
	/// handle in this module, and that method's native entry point is returned as a function
	/// pointer.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetThisModuleHandle();
		RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)(nint)(void*)methodToken);
		IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
