/*
 * ActorManager wraps one Actor and connects it to the UI: it registers itself as the actor's
 * manager and tracks the NPC flag, the storage file, a temporary file and a CharacterBox.
 * Listeners subscribe to events for selection, forced updates, NSC status, messages, file changes
 * and glitches. The protected Invoke helpers raise these events and do nothing when no handler is
 * attached. Setting FilenameFull replaces a FileSystemWatcher, which turns external edits into
 * OnFileChange. Subclasses supply export, window and close behaviour, while the base class handles
 * portrait loading, padded thumbnails and the per-turn initiative prompt.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Squad_Manager.UI;
using Squad_Manager.Actors;
using System.IO;

namespace Squad_Manager.Actors
{
    public abstract class ActorManager
    {
        public delegate void ActorSelectionChangedEventHandler(ActorManager am, bool selected);
        public event ActorSelectionChangedEventHandler OnSelectionChanged;

        public delegate void ActorForceUpdate(ActorManager am);
        public event ActorForceUpdate OnUpdateRequired;

        public delegate void ActorNscStatusChangedEventHandler(ActorManager am, bool isNSC);
        public event ActorNscStatusChangedEventHandler OnNscStatusChanged;

        public delegate void ActorMessageEventHandler(ActorManager am, string message);
        public event ActorMessageEventHandler OnShowMessage;

        public delegate void ActorFileWasChangedEventHandler(ActorManager am, string filename);
        public event ActorFileWasChangedEventHandler OnFileChange;

        /// <summary>
        /// contextHint defaults to null, so handlers must accept a missing hint.
        /// </summary>
        public delegate void ActorGlitched(ActorManager am, bool critical, string contextHint = null);
        public event ActorGlitched OnActorGlitched;

        protected ActorManagerMenuHelper m_menuHelper;

        protected void InvokeOnSelectionChanged(bool selected)
        {
            if (OnSelectionChanged != null)
                OnSelectionChanged(this, selected);
        }

        protected void InvokeOnUpdateRequired()
        {
            if (OnUpdateRequired != null)
                OnUpdateRequired(this);
        }

        /// <summary>
        /// Sends the current m_isNPC, so it must run after the field is updated, as the NPC setter
        /// does.
        /// </summary>
        protected void InvokeOnNscStatusChanged()
        {
            if (OnNscStatusChanged != null)
                OnNscStatusChanged(this, m_isNPC);
        }

        protected void InvokeOnShowMessage(string message)
        {
            if (OnShowMessage != null)
                OnShowMessage(this, message);
        }

        /// <summary>
        /// Unlike the other raisers this one is public, so code outside the manager hierarchy can
        /// report a glitch.
        /// </summary>
        public void InvokeOnActorGlitched(bool critical, string contextHint = null)
        {
            if (OnActorGlitched != null)
                OnActorGlitched(this, critical, contextHint);
        }


        /// <summary>
        /// A non-null actor gets its m_manager back-pointer set here. The filename starts as an
        /// empty string rather than null, and no file watcher exists until FilenameFull is
        /// assigned.
        /// </summary>
        public ActorManager(Actor a)
        {
            m_actor = a;
            if (a != null)
            {
                a.m_manager = this;
            }
            m_isNPC = false;
            m_menuHelper = null;
            m_filename = "";
            m_tempFilename = null;
            m_box = null;
        }

        public Actor A
        {
            get { return m_actor; }
            // The old actor's back-pointer is cleared before the new one is linked, so a replaced
            // actor does not keep pointing at this manager. Assigning null only detaches.
            set
            {
                if (m_actor != null)
                {
                    m_actor.m_manager = null;
                }
                m_actor = value;
                if (m_actor != null)
                {
                    m_actor.m_manager = this;
                }
            }
        }

        public bool NPC
        {
            get { return m_isNPC; }
            // The event fires on every assignment, even when the value does not change.
            set
            {
                m_isNPC = value;
                InvokeOnNscStatusChanged();
            }
        }

        public ContextMenuStrip ContextMenu
        {
            get
            {
                // Null until a subclass assigns m_menuHelper; the constructor leaves it null.
                if (m_menuHelper != null)
                    return m_menuHelper.getContextMenu();
                return null;
            }
        }

        public string Filename
        {
            get { return Path.GetFileName(m_filename); }
        }

        public string Filepath
        {
            get { return Path.GetDirectoryName(m_filename); }
        }

        public string FilenameFull
        {
            get { return m_filename; }
            set
            {
                // A null value is ignored, keeping the previous name and watcher. The old watcher
                // is disabled, unsubscribed and disposed before the new one is created, so only
                // the current file is watched. For example, "C:\chars\bob.xml" watches directory
                // "C:\chars" with filter "bob.xml".
                if (value != null)
                {
                    m_filename = value;
                    if (m_fileWatcher != null)
                    {
                        m_fileWatcher.EnableRaisingEvents = false;
                        m_fileWatcher.Changed -= new FileSystemEventHandler(actorFileChanged);
                        m_fileWatcher.Dispose();
                    }
                    m_fileWatcher = new FileSystemWatcher(Filepath, Filename);
                    m_fileWatcher.EnableRaisingEvents = true;
                    m_fileWatcher.Changed += new FileSystemEventHandler(actorFileChanged);
                }
            }
        }
        public string TempFilename
        {
            get { return m_tempFilename; }
            set { m_tempFilename = value; }
        }

        /// <summary>
        /// The name is reset to null whether or not a file existed. If File.Delete throws, the name
        /// is kept.
        /// </summary>
        public void clearTempFile()
        {
            if (m_tempFilename != null)
            {
                if (File.Exists(m_tempFilename))
                {
                    File.Delete(m_tempFilename);
                }
            }
            m_tempFilename = null;
        }

        /// <summary>
        /// Runs on a FileSystemWatcher thread rather than the UI thread, so OnFileChange handlers
        /// run there too. They receive the full path.
        /// </summary>
        private void actorFileChanged(object sender, FileSystemEventArgs e)
        {
            if (OnFileChange != null)
            {
                OnFileChange(this, m_filename);
            }
        }

        public virtual String getAdditionalInfo() { return ""; }
        public virtual String getAlternativeShortInfo() { return ""; }

        /// <summary>
        /// The actor gets both the decoded image and its path only if the Bitmap constructor
        /// succeeds. A load failure shows a message box and leaves the actor's portrait as it was.
        /// Cancelling the dialog does nothing.
        /// </summary>
        public void loadPortraitImage()
        {
            OpenFileDialog o = new OpenFileDialog();
            o.Title = Messages.LoadCharacterImage;
            o.Filter = Messages.AllImages + " (PNG, JPEG, Bitmap, GIF, TIF)|*.bmp;*.jpg;*.jpeg;*.gif;*.png;*.tif|Bitmap|*.bmp|JPEG|*.jpg;*.jpeg|Portable Network Graphics (PNG)|*.png|Tagged Image Format (TIF)|*.tif";
            o.ReadOnlyChecked = true;
            o.InitialDirectory = Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTER_IMAGES);
            DialogResult res = o.ShowDialog();
            if (res == DialogResult.OK)
            {
                if (File.Exists(o.FileName))
                {
                    try
                    {
                        Image img = new Bitmap(o.FileName);
                        m_actor.setPortrait(img);
                        m_actor.setPortraitFilename(o.FileName);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(String.Format(Messages.AnErrorOccuredWhileLoadingTheCharacterImage, ex.Message), Messages.LoadCharacterImage, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
            o.Dispose();
        }

        public Image getPortraitThumbnail(int size, bool padding)
        {
            if (m_actor.getPortrait() == null)
                return null;
            return getPaddedThumbnail(size, padding, m_actor.getPortrait());
        }

        /// <summary>
        /// The longer side becomes size and the shorter side is scaled with integer division. For
        /// example, size 64 and a 200x100 source give 64x32; with padding that is centred at yoff =
        /// (64-32)/2 = 16 on a transparent 64x64 bitmap. A null source yields null, and the caller
        /// owns the returned image.
        /// </summary>
        public static Image getPaddedThumbnail(int size, bool padding, Image source)
        {
            if (source == null)
                return null;

            int wid = size;
            int hei = size;
            int hei_img = source.Height;
            int wid_img = source.Width;
            if (hei_img < wid_img)
                hei = size * hei_img / wid_img;
            if (wid_img < hei_img)
                wid = size * wid_img / hei_img;

            Image thumb = source.GetThumbnailImage(wid,hei,null,IntPtr.Zero);
            if (padding)
            {
                Image tmp = thumb;
                thumb = new Bitmap(size, size, PixelFormat.Format32bppArgb);
                using (Graphics g = Graphics.FromImage(thumb))
                {
                    // A fully transparent clear makes the padding around a non-square thumbnail
                    // see-through.
                    g.Clear(Color.FromArgb(0, 0, 0, 0));
                    g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;

                    int xoff = 0;
                    int yoff = 0;
                    if (tmp.Width < size)
                    {
                        xoff = (size - tmp.Width) / 2;
                    }
                    if (tmp.Height < size)
                    {
                        yoff = (size - tmp.Height) / 2;
                    }
                    g.DrawImage(tmp, xoff, yoff);
                }
                // Only the intermediate thumbnail is disposed; the source image belongs to the
                // caller.
                tmp.Dispose();
            }
            return thumb;
        }

        /// <summary>
        /// Cancelling writes nothing. The chosen path, whichever filter was selected, goes to the
        /// abstract file overload.
        /// </summary>
        public void exportActor()
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Squad Manager XML|*.xml|Squad Manager Actor|*.sractor";
            sfd.InitialDirectory = Options.getDefaultDirectory(Options.DefaultDirectory.CHARACTERS);
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                exportActorToFile(sfd.FileName);
            }
            sfd.Dispose();
        }

        public abstract void exportActorToFile(String filename);
        /// <summary>
        /// The second overload writes into an already open XmlTextWriter under the given namespace.
        /// </summary>
        public abstract void exportActorToFile(System.Xml.XmlTextWriter dom, String xmlNamespace);

        public virtual bool needsToBeSaved() { return true; }

        public abstract void closeAll();
        public abstract void openMainWindow();

        public virtual void actorWasRemoved() { }

        /// <summary>
        /// The actor's own turn reset always runs first. Only non-NPC actors that can act get the
        /// dialog, pre-filled with their current initiative. OK stores the entered value and cancel
        /// keeps the existing one.
        /// </summary>
        public void startNewCombatTurn()
        {
            A.startNewCombatTurn();
            if (!NPC)
            {
                if (A.canAct())
                {
                    AskForInitiative afi = new AskForInitiative();
                    afi.setNameAndIni(A.Name, A.getCurrentIni());
                    if (afi.ShowDialog() == DialogResult.OK)
                        A.setCurrentIni(afi.getIni());
                    afi.Dispose();
                }
            }
        }

        /// <summary>
        /// Compares runtime type, NPC flag and full filename only, not the actor's data. Two
        /// managers of the same type and NPC flag that both still have the initial empty filename
        /// compare equal. other must not be null.
        /// </summary>
        public bool quickEquals(ActorManager other)
        {
            if (GetType() != other.GetType())
                return false;
            if (NPC != other.NPC)
                return false;
            if (m_filename != other.m_filename)
                return false;
            return true; // this should normally be enough
        }


        /// <summary>
        /// Marker members default to "no marker" and doing nothing; subclasses override them.
        /// </summary>
        public virtual bool hasMarker { get { return false; } }
        public virtual bool canHasMarker { get { return false; } }
        public virtual ImageViewer.Marker getMarker() { return null; }
        public virtual void removeMarker() { }
        public virtual void showMarker() { }

        private Actor m_actor;
        private bool m_isNPC;
        private String m_filename;
        /// <summary>
        /// Null until FilenameFull is first set with a non-null value, then replaced on each later
        /// set.
        /// </summary>
        private FileSystemWatcher m_fileWatcher;
        private CharacterBox m_box;

        /// <summary>
        /// Path of a temporary file owned by this manager. clearTempFile deletes the file and
        /// resets the path.
        /// </summary>
        private String m_tempFilename;

        public CharacterBox Box
        {
            get { return m_box; }
            set { m_box = value; }
        }

        /// <summary>
        /// The base class returns null for both. An override can return a typed reference, so
        /// callers test for null instead of casting.
        /// </summary>
        public virtual CharManager isCharManager() { return null; }
        public virtual PersonaManager isPersonaManager() { return null; }
    }
}
