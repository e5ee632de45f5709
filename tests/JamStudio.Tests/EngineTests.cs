/*
 * Checks two engine services through the shared game: MemoryManager's byte budget, whose LowMemory
 * event and critical flags follow Reserve and Free, and FileManager's save, load and existence
 * checks on the storage device. Each test undoes what it changes. The memory test unhooks its
 * handler and resets the count in finally, and the file test deletes its file through a container
 * opened on the same device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CalypsoEngine;
using CalypsoHelper;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace JamStudio.Tests
{
    /// <summary>
    /// Shares the one GameFixture with the other game test classes, because the engine keeps its
    /// state in statics.
    /// </summary>
    [Collection("Game")]
    public class EngineTests
    {
        const int MB = 1024 * 1024;

        [Fact]
        public void MemoryBudgetWarnsNearItsLimitAndRefusesAtIt()
        {
            List<int> warnings = new List<int>();
            // Records the byte count carried by each warning, so the test can check both how many
            // warnings were raised and their values.
            MemoryManager.LowMemoryEventHandler onLow = numBytes => warnings.Add(numBytes);
            MemoryManager.LowMemory += onLow;
            try
            {
                // Starts the budget at zero so the thresholds below are measured from nothing
                // reserved.
                MemoryManager.Reset(0);
                // Half the budget stays under the nine-tenths line, and a further quarter would
                // still not reach the limit.
                MemoryManager.Reserve(MemoryManager.MaxMB * MB / 2);
                Assert.Empty(warnings);
                Assert.False(MemoryManager.IsCritical);
                Assert.False(MemoryManager.WillBeCritical(MemoryManager.MaxMB * MB / 4));

                // Past nine tenths the warning names the bytes above that line.
                MemoryManager.Reserve(MemoryManager.MaxMB * MB / 2 - MB);
                // Worked example with MaxMB 100: the total is 99 MB, the line is 100 MB / 10 * 9 =
                // 90 MB, so the single warning carries 9 MB. Dividing before multiplying rounds
                // the line down first.
                Assert.Equal(new[] { MemoryManager.MaxMB * MB - MB - MemoryManager.MaxMB * MB / 10 * 9 }, warnings.ToArray());
                // One more MB would reach the full budget, so WillBeCritical is true while
                // IsCritical stays false until that MB is reserved.
                Assert.True(MemoryManager.WillBeCritical(MB));
                Assert.False(MemoryManager.IsCritical);

                MemoryManager.Reserve(MB);
                Assert.True(MemoryManager.IsCritical);

                MemoryManager.Free(2 * MB);
                Assert.False(MemoryManager.IsCritical);
            }
            finally
            {
                // Unhooks and resets in finally so a failed assert leaves neither the handler nor
                // the reserved bytes for later tests.
                MemoryManager.LowMemory -= onLow;
                MemoryManager.Reset(0);
            }
        }

        /// <summary>
        /// Holds one string and one number, so the round trip checks both kinds of field.
        /// </summary>
        public class Note
        {
            public string Text;
            public int Number;
        }

        [Fact]
        public void FilesAreSavedToAndReadFromTheStorageDevice()
        {
            FileManager.SetStorageDevice();
            Assert.True(FileManager.StorageDeviceConnected);

            Assert.True(FileManager.SaveFile("note.xml", new Note { Text = "take one", Number = 2 }));
            Assert.True(FileManager.FileExists("note.xml"));

            Note note = (Note)FileManager.LoadFile("note.xml", typeof(Note));
            Assert.Equal("take one", note.Text);
            Assert.Equal(2, note.Number);

            // The file lies in the container named after the game, in the storage folder.
            string path = Path.Combine(GameFixture.StorageRoot, GameConstants.Instance().SaveGameContainerName, "note.xml");
            Assert.True(File.Exists(path));

            // A truncated document must make LoadFile return null, not throw.
            File.WriteAllText(path, "<Note><Text>broken");
            Assert.Null(FileManager.LoadFile("note.xml", typeof(Note)));

            // Deletes through a container on the device GetDevice returns, so no file is left
            // behind and the pattern search confirms none remains.
            using (StorageContainer container = Functions.OpenContainer(GetDevice()))
            {
                container.DeleteFile("note.xml");
                Assert.Empty(container.GetFileNames("note*.xml"));
            }
            Assert.False(FileManager.FileExists("note.xml"));
            Assert.Null(FileManager.LoadFile("note.xml", typeof(Note)));
        }

        /// <summary>
        /// GetStorageDevice hands the device to a callback, so this returns null unless that
        /// callback runs before the call returns.
        /// </summary>
        static StorageDevice GetDevice()
        {
            StorageDevice device = null;
            FileManager.GetStorageDevice(d => device = d);
            return device;
        }
    }
}
