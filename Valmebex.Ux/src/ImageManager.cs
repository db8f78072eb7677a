/*
 * Maps enum members to image indexes and fills image lists to match: each enum's value is the
 * position of a bitmap appended by its Load method. LoadSnapinImages and LoadSmallImages2 fill MMC
 * snap-in lists, and LoadFastBackImrImages fills a WinForms ImageList. GetFastBackImrImageIndex
 * turns a folder or mailbox type string into an index for the list that LoadFastBackImrImages
 * fills. OverlayIcons builds the error variants by drawing the Error image over a base image. Any
 * image added, removed or moved in a Load method needs the same change in its enum, or every later
 * index points at the wrong picture.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Valmebex.Common;
using Valmebex.Diagnostics.Tracing;
using Valmebex.Resources.Images;


namespace Valmebex.Ux
{
    /// <summary>
    /// The enums give image indexes. Each must follow the exact order of the matching Load method,
    /// because AddStrip appends in call order.
    /// </summary>
    class ImageManager
    {
        #region Enums

        /// <summary>
        /// Nothing shown here loads an image for this enum.
        /// </summary>
        public enum SnapinImages32 : int
        {
            /// <summary>
            /// As the only member, its value is 0, the same number as Book in SnapinImages.
            /// </summary>
            LightningFlash32,
        }

        /// <summary>
        /// Index order for LoadSnapinImages. The DbsError, FolderClosedError and MessagesError
        /// entries are the overlaid images.
        /// </summary>
        public enum SnapinImages : int
        {
            /// <summary>
            /// Value 0. Each member after it is one higher, so Wizard ends at 36, matching the 37th
            /// AddStrip call.
            /// </summary>
            Book,
            Clock,
            Computer,
            Db,
            Dbs,
            /// <summary>
            /// Value 5, right after Dbs at 4. Its image is Dbs with Error drawn on top.
            /// </summary>
            DbsError,
            Delete,
            Disable,
            Enable,
            Error,
            Eventlog,
            Export,
            FbMailboxFolder,
            Filter,
            FolderOpen,
            FolderClosed,
            /// <summary>
            /// Value 16. FolderOpen (14) comes before FolderClosed (15) here, the reverse of
            /// MyImages2.
            /// </summary>
            FolderClosedError,
            Gear,
            Help,
            Import,
            LightningFlash,
            Lock,
            Message,
            Messages,
            /// <summary>
            /// Value 24. Adding a member above this line shifts it and every member below it.
            /// </summary>
            MessagesError,                    
            Refresh,
            Reporting,
            Rss,
            Run,
            Services,
            Settings,
            Setup,
            StorageDevice,            
            Tools,
            WebPage,
            WispRefresh,
            Wizard
        }

        /// <summary>
        /// Index order for LoadSmallImages2.
        /// </summary>
        public enum MyImages2 : int
        {            
            /// <summary>
            /// Value 0, loaded from FmImage.FolderClosed. The enum names here, at Hard_drive and at
            /// New differ from the FmImage names used in LoadSmallImages2.
            /// </summary>
            Folder_closed_16x16,
            Folder_open,
            Globe,
            Hard_drive,
            Info,
            Journal,
            New,
            Performance,
            Preferences,
            Schedule,
            Users,
            FbFolder,
            FbHelp,
            /// <summary>
            /// Value 13 here but 5 in FastBackImrImages, so an index only has meaning for the list
            /// it was loaded into.
            /// </summary>
            FbLetterAttachment,
        }

        /// <summary>
        /// Index order for LoadFastBackImrImages. Database maps to the Db image.
        /// </summary>
        public enum FastBackImrImages : int
        {
            FbCalendar,
            FbContacts,
            FbDeletedItems,
            FbJournal,
            /// <summary>
            /// FbLetter, FbLetterAttachment, FbPaperClip and Info have no case in
            /// GetFastBackImrImageIndex, so that method never returns 4, 5, 7 or 10.
            /// </summary>
            FbLetter,
            FbLetterAttachment,
            FbMailboxFolder,
            FbPaperClip,
            FbSentItems,
            FbTasks,
            Info,
            Mailbox,
            DeletedMailbox,
            GenericMailbox,
            SharedMailbox,
            ArchiveMailbox,
            PFMailbox,
            /// <summary>
            /// Value 17, the highest index GetFastBackImrImageIndex can return.
            /// </summary>
            Database,
        }

        #endregion

        #region LoadSnapinImages


        /// <summary>
        /// Adds 37 images, in the order of SnapinImages.
        /// </summary>
        public static void LoadSnapinImages(SnapInImageList imageList)
        {
            // Index 0 is Book. Each call's position in this sequence is its SnapinImages value.
            imageList.AddStrip(FmImage.Book.ToBitmap());
            imageList.AddStrip(FmImage.Clock.ToBitmap());
            imageList.AddStrip(FmImage.Computer.ToBitmap());
            imageList.AddStrip(FmImage.Db.ToBitmap());
            imageList.AddStrip(FmImage.Dbs.ToBitmap());
            // Index 5, DbsError. When both images are the same size, the Error mark covers the
            // lower-right part of Dbs.
            imageList.AddStrip(OverlayIcons(FmImage.Dbs.ToBitmap(), FmImage.Error.ToBitmap()));
            imageList.AddStrip(FmImage.Delete.ToBitmap());
            imageList.AddStrip(FmImage.Disable.ToBitmap());
            imageList.AddStrip(FmImage.Enable.ToBitmap());
            imageList.AddStrip(FmImage.Error.ToBitmap());
            imageList.AddStrip(FmImage.Eventlog.ToBitmap());
            imageList.AddStrip(FmImage.Export.ToBitmap());
            imageList.AddStrip(FmImage.FbMailboxFolder.ToBitmap());
            imageList.AddStrip(FmImage.Filter.ToBitmap());
            imageList.AddStrip(FmImage.FolderOpen.ToBitmap());
            imageList.AddStrip(FmImage.FolderClosed.ToBitmap());
            // Index 16, FolderClosedError. It must stay directly after the plain FolderClosed at
            // 15.
            imageList.AddStrip(OverlayIcons(FmImage.FolderClosed.ToBitmap(), FmImage.Error.ToBitmap()));
            imageList.AddStrip(FmImage.Gear.ToBitmap());
            imageList.AddStrip(FmImage.Help.ToBitmap());
            imageList.AddStrip(FmImage.Import.ToBitmap());
            imageList.AddStrip(FmImage.LightningFlash.ToBitmap());
            imageList.AddStrip(FmImage.Lock.ToBitmap());
            imageList.AddStrip(FmImage.Message.ToBitmap());
            imageList.AddStrip(FmImage.Messages.ToBitmap());
            // Index 24, MessagesError, directly after Messages at 23.
            imageList.AddStrip(OverlayIcons(FmImage.Messages.ToBitmap(), FmImage.Error.ToBitmap()));
            imageList.AddStrip(FmImage.Refresh.ToBitmap());
            imageList.AddStrip(FmImage.Reporting.ToBitmap());
            imageList.AddStrip(FmImage.Rss.ToBitmap());
            imageList.AddStrip(FmImage.Run.ToBitmap());
            imageList.AddStrip(FmImage.Services.ToBitmap());
            imageList.AddStrip(FmImage.Settings.ToBitmap());
            imageList.AddStrip(FmImage.Setup.ToBitmap());
            imageList.AddStrip(FmImage.StorageDevice.ToBitmap());
            imageList.AddStrip(FmImage.Tools.ToBitmap());
            imageList.AddStrip(FmImage.WebPage.ToBitmap());
            imageList.AddStrip(FmImage.WispRefresh.ToBitmap());
            // Index 36 and the last. The number of calls must equal the number of SnapinImages
            // members.
            imageList.AddStrip(FmImage.Wizard.ToBitmap());
         }
        #endregion
        
        #region OverlayIcons

        /// <summary>
        /// Returns a new bitmap and leaves org unchanged. The overlay is drawn at 40% offset and
        /// 60% size of the overlay's own size. For a 16x16 overlay that is a 9.6x9.6 box at (6.4,
        /// 6.4).
        /// </summary>
        public static Bitmap OverlayIcons(Bitmap org, Bitmap overlay)
        {
            // Copies org into a new bitmap, so drawing on it does not change the caller's image.
            Bitmap flyCenter = new Bitmap(org);
            using (Graphics grfx = Graphics.FromImage(flyCenter))
            {
                float Width, Height;
                // Position and size come from the overlay alone. With a 32x32 org and a 16x16
                // overlay, the box covers 6.4 to 16 on each axis, so the mark sits in the
                // upper-left quarter, not the corner.
                Width = overlay.Size.Width;
                Height = overlay.Size.Height;
                grfx.DrawImage(overlay, (Width * 0.4f), (Height * 0.4f), (Width * 0.6f), (Height * 0.6f));
            }
            // The Graphics is disposed before this return, so the drawing is finished in the
            // returned bitmap.
            return flyCenter;
        }
        #endregion

        #region LoadFastBackImrImages

        /// <summary>
        /// Returns the index into FastBackImrImages. An unknown or null type gives 0, which is
        /// FbCalendar. The strings must match exactly, including case.
        /// </summary>
        public static int GetFastBackImrImageIndex(string itemType)
        {
            // 0 is also the fallback, so an unmatched string cannot be told apart from a real
            // Calendar match.
            int typeIndex = 0;

            switch (itemType)
            {
                case "Calendar":
                    typeIndex = (int)FastBackImrImages.FbCalendar;
                    break;
                case "Contacts":
                    typeIndex = (int)FastBackImrImages.FbContacts;
                    break;
                case "Deleted Items":
                    typeIndex = (int)FastBackImrImages.FbDeletedItems;
                    break;
                // Drafts shares the sent-items image. Several types below reuse an image in the
                // same way.
                case "Drafts":
                    typeIndex = (int)FastBackImrImages.FbSentItems;
                    break;
                // Inbox, Notes, MailboxFolder and Conversation Action Settings all map to
                // FbMailboxFolder (6).
                case "Inbox":
                    typeIndex = (int)FastBackImrImages.FbMailboxFolder;
                    break;
                case "Journal":
                    typeIndex = (int)FastBackImrImages.FbJournal;
                    break;
                // Junk E-Mail shares the deleted-items image with Deleted Items.
                case "Junk E-Mail":
                    typeIndex = (int)FastBackImrImages.FbDeletedItems;
                    break;
                case "Notes":
                    typeIndex = (int)FastBackImrImages.FbMailboxFolder;
                    break;
                case "Sent Items":
                    typeIndex = (int)FastBackImrImages.FbSentItems;
                    break;
                case "Tasks":
                    typeIndex = (int)FastBackImrImages.FbTasks;
                    break;
                case "MailboxFolder":
                    typeIndex = (int)FastBackImrImages.FbMailboxFolder;
                    break;
                case "Conversation Action Settings":
                    typeIndex = (int)FastBackImrImages.FbMailboxFolder;
                    break;
                case "Mailbox":
                    typeIndex = (int)FastBackImrImages.Mailbox;
                    break;
                case "Deleted Mailbox":
                    typeIndex = (int)FastBackImrImages.DeletedMailbox;
                    break;
                case "Generic Mailbox":
                    typeIndex = (int)FastBackImrImages.GenericMailbox;
                    break;
                case "Shared Mailbox":
                    typeIndex = (int)FastBackImrImages.SharedMailbox;
                    break;
                // ArchiveMailbox and PublicFolderMailbox have no space, unlike Deleted, Generic
                // and Shared Mailbox above. The caller's exact spelling decides which case
                // matches.
                case "ArchiveMailbox":
                    typeIndex = (int)FastBackImrImages.ArchiveMailbox;
                    break;
                case "PublicFolderMailbox":
                    typeIndex = (int)FastBackImrImages.PFMailbox;
                    break;
                case "Database":
                    typeIndex = (int)FastBackImrImages.Database;
                    break;
            }
            return typeIndex;
        }


        /// <summary>
        /// Adds 18 images, in the order of FastBackImrImages.
        /// </summary>
        public static void LoadFastBackImrImages(ImageList imageList)
        {
            // ImageCollection.AddStrip splits a bitmap into pieces of the list's ImageSize width,
            // so the FastBackImrImages indexes hold only while each bitmap is exactly one
            // ImageSize wide.
            imageList.Images.AddStrip(FmImage.FbCalendar.ToBitmap());
            imageList.Images.AddStrip(FmImage.FbContacts.ToBitmap());
            imageList.Images.AddStrip(FmImage.FbDeletedItems.ToBitmap());
            imageList.Images.AddStrip(FmImage.FbJournal.ToBitmap());
            imageList.Images.AddStrip(FmImage.FbLetter.ToBitmap());
            imageList.Images.AddStrip(FmImage.FbLetterAttachment.ToBitmap());
            imageList.Images.AddStrip(FmImage.FbMailboxFolder.ToBitmap());
            imageList.Images.AddStrip(FmImage.FbPaperClip.ToBitmap());
            imageList.Images.AddStrip(FmImage.FbSentItems.ToBitmap());
            imageList.Images.AddStrip(FmImage.FbTasks.ToBitmap());
            imageList.Images.AddStrip(FmImage.Info.ToBitmap());
            imageList.Images.AddStrip(FmImage.Mailbox.ToBitmap());
            imageList.Images.AddStrip(FmImage.DeletedMailbox.ToBitmap());
            imageList.Images.AddStrip(FmImage.GenericMailbox.ToBitmap());
            imageList.Images.AddStrip(FmImage.SharedMailbox.ToBitmap());
            imageList.Images.AddStrip(FmImage.ArchiveMailbox.ToBitmap());
            imageList.Images.AddStrip(FmImage.PFMailbox.ToBitmap());
            // Index 17, Database, reuses the Db image rather than a separate one.
            imageList.Images.AddStrip(FmImage.Db.ToBitmap());
        }

        /// <summary>
        /// Adds 14 images in MyImages2 order. The FmImage sources for FolderClosed, HardDrive and
        /// NewItem are named differently from their enum members.
        /// </summary>
        public static void LoadSmallImages2(SnapInImageList imageList)
        {
            imageList.AddStrip(FmImage.FolderClosed.ToBitmap());
            imageList.AddStrip(FmImage.FolderOpen.ToBitmap());
            imageList.AddStrip(FmImage.Globe.ToBitmap());
            imageList.AddStrip(FmImage.HardDrive.ToBitmap());
            imageList.AddStrip(FmImage.Info.ToBitmap());
            imageList.AddStrip(FmImage.Journal.ToBitmap());
            // Index 6, which MyImages2 calls New.
            imageList.AddStrip(FmImage.NewItem.ToBitmap());
            imageList.AddStrip(FmImage.Performance.ToBitmap());
            imageList.AddStrip(FmImage.Preferences.ToBitmap());
            imageList.AddStrip(FmImage.Schedule.ToBitmap());
            imageList.AddStrip(FmImage.Users.ToBitmap());
            imageList.AddStrip(FmImage.FbFolder.ToBitmap());
            imageList.AddStrip(FmImage.FbHelp.ToBitmap());
            imageList.AddStrip(FmImage.FbLetterAttachment.ToBitmap());
        }

        #endregion
    }
}
