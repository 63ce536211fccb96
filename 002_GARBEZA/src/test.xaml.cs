/*
 * A user control that, when constructed, starts downloading Database/mspDatas.xml as a string. It
 * also declares the nested mspDatas data class. The download completes later on the UI thread
 * through client_DownloadStringCompleted, and Button_Click has an empty body.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using System.Net.NetworkInformation;


namespace _GARBEZA
{
    public partial class test : UserControl
    {
        /// <summary>
        /// A plain data holder with eight string properties and an int expire. Each property only
        /// reads or writes its backing field with no checks, so unset strings read as null and
        /// expire reads as 0.
        /// </summary>
        public class mspDatas 
        {
            private string _blog;
            private string _email;
            private string _imgUri;
            private string _Introduce;
            private string _msn;
            private string _Name;
            private string _nickName;
            private string _school;
            private int _expire;

            public string blog
            {
                get { return _blog; }
                set { _blog = value; }
            }
            public string email
            {
                get { return _email; }
                set { _email = value; }
            }
            public string imgUri
            {
                get { return _imgUri; }
                set { _imgUri = value; }
            }
            public string Introduce
            {
                get { return _Introduce; }
                set { _Introduce = value; }
            }
            public string msn
            {
                get { return _msn; }
                set { _msn = value; }
            }
            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }
            public string nickName
            {
                get { return _nickName; }
                set { _nickName = value; }
            }
            public string school
            {
                get { return _school; }
                set { _school = value; }
            }
            public int expire
            {
                get { return _expire; }
                set { _expire = value; }
            }
        }
        public test()
        {
            // Required to initialize variables
            InitializeComponent();


            // download element from mspDatas.xml

            WebClient client = new WebClient();
            // A relative Uri is resolved against the location the application package was loaded
            // from.
            client.DownloadStringAsync(new Uri("Database/mspDatas.xml", UriKind.Relative));
            // Attaching the handler after the call still works. DownloadStringAsync raises the
            // completed event later through the calling UI thread, which cannot happen before this
            // constructor returns.
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
        }

        private void Button_Click(object sender, RoutedEventArgs e) 
        {
        }  

        /// <summary>
        /// e.Result holds the downloaded XML text, and reading it throws if e.Error is set or the
        /// download was cancelled.
        /// </summary>
        private void client_DownloadStringCompleted(object sender,DownloadStringCompletedEventArgs e) 
        {   
            
        }
    }
}
