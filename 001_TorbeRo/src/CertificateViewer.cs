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
	
	public struct ViewCertificateOptions
    {
        public Int32 StructSize;
        public IntPtr ParentWindow;
        public Int32 Flags;
        [MarshalAs(UnmanagedType.LPWStr)]
        public String Title;
        public IntPtr CertificateHandle;  
        public IntPtr StoreHandle;
        public Int32 PurposeCount;
        public IntPtr PurposeArray;
        public Boolean AllowPurposeSelection;
        public Int32 PopupFlags;
        public Int32 StartPage;
        public Boolean ShowPropertiesPage;
        public Int32 PropertyPageCount;
        public Int32 ContextFlags;
        public IntPtr ParentCallback;
        public Int32 PaddingValue;
        public IntPtr ParentPointer;
        public Int32 ExtraFlags;
    }

    [DllImport("CryptUI.dll", EntryPoint = "CryptUIDlgViewCertificate", CharSet = CharSet.Auto, SetLastError = true)]
    static extern Boolean CryptUIDlgViewCertificate(
        ref ViewCertificateOptions CertViewInfo,
        ref Boolean propertiesChanged);

    internal static void ShowCertificate(X509Certificate cert, String title)
    {
        ViewCertificateOptions viewInfo = new ViewCertificateOptions();
        viewInfo.StructSize = Marshal.SizeOf(viewInfo); 
        viewInfo.CertificateHandle = cert.Handle;
        viewInfo.Title = title;
        viewInfo.Flags = DefaultFlags;
        viewInfo.ExtraFlags = 0; 
        Boolean propertiesChanged = false;

        if (!CryptUIDlgViewCertificate(ref viewInfo, ref propertiesChanged))
        {
            Int32 Err = Marshal.GetLastWin32Error();

            if (Err != ERROR_CANCELLED)
            {
                throw new Win32Exception(Err);
            }
        }
    }
}
