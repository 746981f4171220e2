/*
 * Declares COM interop types for a shape component's event interface and a state-storage
 * interface. _DPdfShapeEvents_Event ties the IDispatch source interface _DPdfShapeEvents to
 * _DPdfShapeEvents_EventProvider through ComEventInterfaceAttribute. The provider wraps the COM
 * object's connection point container. It must be constructed before Init runs, because Init looks
 * up the connection point on that container and creates the sink-helper list. IFieldStorage passes
 * opaque state in and out as byte arrays.
 */
namespace Interop.PdfShapeLib {
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    
    
    /// <summary>
    /// Hidden from type library browsers, and exposes no class interface, so COM sees only the
    /// _DPdfShapeEvents interface it implements.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _DPdfShapeEvents_SinkHelper : _DPdfShapeEvents {
        
        /// <summary>
        /// Cookie value for this sink; public so the provider can read and store it, and zero until
        /// something assigns it.
        /// </summary>
        public int m_dwCookie;
        
        internal _DPdfShapeEvents_SinkHelper() {
            this.m_dwCookie = 0;
        }
    }
    
    internal sealed partial class _DPdfShapeEvents_EventProvider : _DPdfShapeEvents_Event, System.IDisposable {
        
        /// <summary>
        /// Set once by the constructor; Init depends on it being non-null.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Created empty by Init, so it stays null until Init has run.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null until Init has found the connection point for the interface id built there.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Asks the container for the connection point matching the id in g, keeps it, and starts
        /// an empty list of sink helpers.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            System.Guid g = new System.Guid(new byte[] {
                        38,
                        19,
                        145,
                        120,
                        205,
                        127,
                        92,
                        78,
                        142,
                        197,
                        72,
                        243,
                        194,
                        125,
                        141,
                        198});
            // g is passed by ref because the COM signature takes a pointer to the id.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref g, out pCP);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCP));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// The cast throws InvalidCastException when obj does not implement
        /// IConnectionPointContainer, so a provider cannot exist without one.
        /// </summary>
        public _DPdfShapeEvents_EventProvider(object obj) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj));
        }
        
        public void Dispose() {
            // Calls Finalize on this instance through reflection; the call dispatches virtually,
            // so an override in this class runs rather than the empty base method.
            typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
            // Stops the garbage collector from running the finalizer again after Dispose has
            // already run it.
            System.GC.SuppressFinalize(this);
        }
    }
    
    /// <summary>
    /// Imported IDispatch interface with no members declared, so events arrive only as dispatch
    /// calls.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("78911326-7FCD-4E5C-8EC5-48F3C27D8DC6")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    public interface _DPdfShapeEvents {
    }
    
    /// <summary>
    /// Not visible to COM; it exists so the runtime can pair the source interface with its event
    /// provider.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.Runtime.InteropServices.ComEventInterfaceAttribute(typeof(_DPdfShapeEvents), typeof(_DPdfShapeEvents_EventProvider))]
    public interface _DPdfShapeEvents_Event {
    }
    
    /// <summary>
    /// Imported IUnknown-based interface whose methods are called through the vtable, in the order
    /// declared.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("7FD41945-BEF5-42CA-B560-A50B91BAF7E9")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IFieldStorage {
        
        /// <summary>
        /// The array is passed by ref but marked In, so only the caller's data travels to the
        /// object.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetStateData([System.Runtime.InteropServices.InAttribute()] ref byte[] ppsa);
        
        /// <summary>
        /// The object supplies the array; the caller receives it through the out parameter.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetStateData(out byte[] ppsa);
    }
}
