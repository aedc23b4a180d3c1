// Stand-in for the Google Play Games plugin's saved games (GooglePlayGames.BasicApi.SavedGame): slot files in PlayGamesPlatform.CloudFolder.
using System;
using System.IO;
using System.Text;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus
    {
        Success,
        InternalError,
        AuthenticationError,
        BadInputError
    }

    public interface ISavedGameMetadata
    {
    }

    public interface IConflictResolver
    {
        void ChooseMetadata(ISavedGameMetadata chosenMetadata);
    }

    public delegate void ConflictCallback(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData);

    public struct SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    // A slot as it was read: its version at that moment and its data. A slot file holds "version\n" then the data;
    // a commit over a slot that changed since it was opened goes to "<name>.unmerged" instead.
    class Slot : ISavedGameMetadata
    {
        internal readonly string name;
        internal readonly int version;
        internal readonly byte[] data;

        internal Slot(string name, int version, byte[] data)
        {
            this.name = name;
            this.version = version;
            this.data = data;
        }

        static string SlotPath(string name)
        {
            return Path.Combine(PlayGamesPlatform.CloudFolder, name + ".slot");
        }

        internal static string UnmergedPath(string name)
        {
            return Path.Combine(PlayGamesPlatform.CloudFolder, name + ".unmerged");
        }

        internal static Slot Read(string name)
        {
            string path = SlotPath(name);
            if (!File.Exists(path)) return new Slot(name, 0, new byte[0]);
            byte[] bytes = File.ReadAllBytes(path);
            int newline = Array.IndexOf(bytes, (byte)'\n');
            int version = int.Parse(Encoding.ASCII.GetString(bytes, 0, newline));
            return new Slot(name, version, bytes.AsSpan(newline + 1).ToArray());
        }

        internal static Slot Write(string name, byte[] data)
        {
            var written = new Slot(name, Read(name).version + 1, data);
            Directory.CreateDirectory(PlayGamesPlatform.CloudFolder);
            byte[] head = Encoding.ASCII.GetBytes(written.version + "\n");
            byte[] bytes = new byte[head.Length + data.Length];
            head.CopyTo(bytes, 0);
            data.CopyTo(bytes, head.Length);
            File.WriteAllBytes(SlotPath(name), bytes);
            return written;
        }
    }

    class CloudSavedGameClient : ISavedGameClient
    {
        readonly ILocalUser player;

        internal CloudSavedGameClient(ILocalUser player)
        {
            this.player = player;
        }

        /// <summary>
        /// The source argument is ignored and the callbacks run before this method returns; the
        /// plugin answers later, from Google's servers.
        /// </summary>
        public void OpenWithManualConflictResolution(string filename, DataSource source, bool prefetchDataOnConflict, ConflictCallback conflictCallback, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
        {
            if (!player.authenticated)
            {
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            Slot original;
            Slot unmerged = null;
            try
            {
                original = Slot.Read(filename);
                string unmergedPath = Slot.UnmergedPath(filename);
                if (File.Exists(unmergedPath)) unmerged = new Slot(filename, original.version, File.ReadAllBytes(unmergedPath));
            }
            catch (IOException e)
            {
                Debug.LogWarning("[Play Games] cannot read slot " + filename + ": " + e.Message);
                completedCallback(SavedGameRequestStatus.InternalError, null);
                return;
            }
            if (unmerged == null)
            {
                completedCallback(SavedGameRequestStatus.Success, original);
                return;
            }
            Debug.Log("[Play Games] slot " + filename + " has two copies: conflict");
            var resolver = new Resolver(original, unmerged, completedCallback);
            conflictCallback(resolver, original, prefetchDataOnConflict ? original.data : null, unmerged, prefetchDataOnConflict ? unmerged.data : null);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            var slot = metadata as Slot;
            completedCallback(slot == null ? SavedGameRequestStatus.BadInputError : SavedGameRequestStatus.Success, slot == null ? null : slot.data);
        }

        /// <summary>
        /// updateForMetadata is ignored, whereas the plugin applies its description, cover image
        /// and played time to the saved game.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            var opened = metadata as Slot;
            if (opened == null || updatedBinaryData == null)
            {
                callback(SavedGameRequestStatus.BadInputError, null);
                return;
            }
            if (!player.authenticated)
            {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            Slot result;
            try
            {
                if (Slot.Read(opened.name).version != opened.version)
                {
                    File.WriteAllBytes(Slot.UnmergedPath(opened.name), updatedBinaryData);
                    Debug.Log("[Play Games] slot " + opened.name + " changed since it was opened: kept as the unmerged copy");
                    result = new Slot(opened.name, opened.version, updatedBinaryData);
                }
                else
                {
                    result = Slot.Write(opened.name, updatedBinaryData);
                }
            }
            catch (IOException e)
            {
                Debug.LogWarning("[Play Games] cannot write slot " + opened.name + ": " + e.Message);
                callback(SavedGameRequestStatus.InternalError, null);
                return;
            }
            callback(SavedGameRequestStatus.Success, result);
        }

        class Resolver : IConflictResolver
        {
            readonly Slot original;
            readonly Slot unmerged;
            Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback;

            internal Resolver(Slot original, Slot unmerged, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
            {
                this.original = original;
                this.unmerged = unmerged;
                this.completedCallback = completedCallback;
            }

            public void ChooseMetadata(ISavedGameMetadata chosenMetadata)
            {
                if (completedCallback == null) return;
                if (chosenMetadata != original && chosenMetadata != unmerged) throw new ArgumentException("not one of the conflicting copies");
                var callback = completedCallback;
                completedCallback = null;
                Slot resolved;
                try
                {
                    resolved = chosenMetadata == unmerged ? Slot.Write(original.name, unmerged.data) : Slot.Read(original.name);
                    File.Delete(Slot.UnmergedPath(original.name));
                }
                catch (IOException e)
                {
                    Debug.LogWarning("[Play Games] cannot resolve slot " + original.name + ": " + e.Message);
                    callback(SavedGameRequestStatus.InternalError, null);
                    return;
                }
                callback(SavedGameRequestStatus.Success, resolved);
            }
        }
    }
}
