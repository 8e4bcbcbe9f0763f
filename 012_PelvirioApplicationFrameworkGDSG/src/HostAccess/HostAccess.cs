#pragma warning disable 1591

namespace HostAccess
{
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("TlbImp", "12.0.40629.0")]
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    [System.Runtime.InteropServices.TypeIdentifierAttribute("4eb6f82a-c5bf-48b6-831d-55293243d257", "HostAccess._ITerminalEmulationEvents_OnResponseChangeEventHandler")]
    public delegate void _ITerminalEmulationEvents_OnResponseChangeEventHandler(
                [System.Runtime.InteropServices.InAttribute()] 
                [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] 
                string bstrResponseXML);
}
#pragma warning restore 1591
