/*
 * Stores messages in the same shared SQLite file through one instance that the static constructor
 * builds on first use. Inserts skip duplicates, and deletes only set a flag on the row. Reads
 * exclude flagged rows, except the full list, which the duplicate check uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SQLite;
using TemplateApp.SqliteEntities;
using TemplateApp.Utilities;

namespace TemplateApp.SqliteRepositories
{
    class MessagesRepository
    {
        private SQLiteConnection db;

        protected MessagesRepository()
        {
            string db_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), StaticUtilities.StaticSharedStorageName);
            if(db == null)
                db = new SQLiteConnection(db_path, (SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache));
            db.CreateTable<Message>();
        }

        protected static MessagesRepository me;

        static MessagesRepository()
        {
            if (me == null)
            {
                me = new MessagesRepository();
            }
        }

        /// <summary>
        /// Synchronized on a static method locks on the type, so two concurrent inserts cannot both
        /// pass the duplicate check. The other methods take no lock.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static int InsertMessage(Message message)
        {
            //before inserting the message, check to see if it is a duplicate (same non-zero notification ID, or same title, body, image and linked promo)
            bool okToInsertThisMessage = true;
            // This list includes soft-deleted rows, so a message the user has deleted still counts
            // as present and is not inserted again.
            List<Message> allMessages = GetAllMessages();
            foreach(var msg in allMessages)
            {
                // A NotificationId of 0 means none, so only non-zero ids are compared. The content
                // check runs whatever the ids are.
                if(message.NotificationId != 0 && msg.NotificationId == message.NotificationId)
				{
                    okToInsertThisMessage = false;
                }
                if (msg.Title == message.Title && msg.Body == message.Body && msg.ImageFileName == message.ImageFileName && msg.LinkedPromoId == message.LinkedPromoId)
                {
                    okToInsertThisMessage = false;
                }
            }
            if (!okToInsertThisMessage)
            {
                // -1 marks a skipped duplicate; otherwise Insert returns the number of rows added.
                return -1;
            }
            else
            {
                return me.db.Insert(message);
            }
        }

        public static void DeleteMessage(Message message)
        {
            // The row stays in the table and still appears in GetAllMessages.
            me.db.Query<Message>("UPDATE Messages SET DeletedFlag='Y' WHERE Id=?", message.Id);
        }

        public static List<Message> GetNonDeletedMessages()
        {
            return me.db.Query<Message>("SELECT * FROM Messages WHERE DeletedFlag!='Y' ORDER BY ReceivedDate DESC");
        }

        public static List<Message> GetAllMessages()
        {
            return me.db.Query<Message>("SELECT * FROM Messages ORDER BY ReceivedDate DESC");
        }

        public static List<Message> GetUnreadMessages()
        {
            // Read is stored as an integer, so under SQLite's integer column affinity the text '0'
            // matches false. Unlike the other reads, this one is unordered.
            return me.db.Query<Message>("SELECT * FROM Messages WHERE DeletedFlag!='Y' AND read='0'");
        }

        public static int UpdateMessage(Message message)
        {
            int result = -1;
            try
            {
                // Only Read is written, so other changes to the message are not saved. The result
                // is the number of rows changed, 0 when no row has this Id, or -1 if an exception
                // is thrown.
                result = me.db.Execute("UPDATE Messages SET Read=? WHERE Id=?", message.Read, message.Id);
            }
            catch
            {
                //do nothing
            }
            return result;
        }
    }
}
