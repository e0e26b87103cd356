/*
 * Shows the system certificate dialog for an X509Certificate. ShowCertificate fills a
 * ViewCertificateOptions structure and passes it by reference to CryptUIDlgViewCertificate in
 * CryptUI.dll. A failure caused by cancelling the dialog is ignored; any other failure becomes a
 * Win32Exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.ComponentModel;

//Displays the system dialog for viewing a certificate
public static class CertificateViewer
{
    public const Int32 DefaultFlags = 16;
    private const int ERROR_CANCELLED = 1223;
	
	/// <summary>
	/// The fields are marshalled in declaration order, so their order and types must match the
	/// native structure the function expects.
	/// </summary>
	public struct ViewCertificateOptions
    {
        public Int32 StructSize;
        public IntPtr ParentWindow;
        public Int32 Flags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String Title;
        public IntPtr CertificateHandle;  
        public IntPtr Purposes;
        public Int32 PurposeCount;
        public IntPtr ProviderData;
        public Boolean ProviderDataTrustedUsage;
        public Int32 SignerIndex;
        public Int32 CertificateIndex;
        public Boolean CounterSigner;
        public Int32 CounterSignerIndex;
        public Int32 StoreCount;
        public IntPtr Stores;
        public Int32 PropertySheetPageCount;
        public IntPtr PropertySheetPages;
        public Int32 StartPage;
    }

    /// <summary>
    /// SetLastError lets Marshal.GetLastWin32Error below read the error of this call.
    /// </summary>
    [DllImport("CryptUI.dll", EntryPoint = "CryptUIDlgViewCertificate", CharSet = CharSet.Auto, SetLastError = true)]
    static extern Boolean CryptUIDlgViewCertificate(
        ref ViewCertificateOptions CertViewInfo,
        ref Boolean propertiesChanged);

    internal static void ShowCertificate(X509Certificate cert, String title)
    {
        ViewCertificateOptions viewInfo = new ViewCertificateOptions();
        // The native side checks the size it is given, so it is computed from the marshalled
        // layout.
        viewInfo.StructSize = Marshal.SizeOf(viewInfo); 
        // The certificate's handle is only borrowed for the call, so the certificate must not be
        // disposed while the dialog is shown.
        viewInfo.CertificateHandle = cert.Handle;
        viewInfo.Title = title;
        viewInfo.Flags = DefaultFlags;
        viewInfo.StartPage = 0; 
        Boolean propertiesChanged = false;

        if (!CryptUIDlgViewCertificate(ref viewInfo, ref propertiesChanged))
        {
            Int32 Err = Marshal.GetLastWin32Error();

            // A false result whose error equals ERROR_CANCELLED is treated as normal; any other
            // code is thrown.
            if (Err != ERROR_CANCELLED)
            {
                throw new Win32Exception(Err);
            }
        }
    }
}
