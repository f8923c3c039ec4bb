/*
 * Checks that AY_Data keeps values across a simulated app restart, that its getters fall back to
 * their defaults, and that AY_CryptUtil's signature check rejects altered data, a smaller key and
 * unreadable key bytes. Each test gets its own temporary folder through RALBEVEX_DATA. The
 * constructor sets that variable before re-running AY_Data's static constructor. Dispose clears
 * the variable and deletes the folder. A restart inside a test is the same re-run of the static
 * constructor, so static state is built again while the files stay.
 */
using System;
using System.IO;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Text;
using RalbeVex.Public;
using SelbeRix.Utils;
using UnityEngine;
using Xunit;

namespace RalbeVex.Tests
{
    // The framework's data store (AY_Data over AY_File) and its purchase signature check.
    public class DataStoreTests : IDisposable
    {
        /// <summary>
        /// The GUID gives each test instance a folder of its own, so runs never share files.
        /// </summary>
        private readonly string dataDir = Path.Combine(Path.GetTempPath(), "ralbevex-data-" + Guid.NewGuid().ToString("N"));

        public DataStoreTests()
        {
            PlayerLoop.Reset();
            // This is set before the restart on the next line, so the store's state is built while
            // this test's own folder is in place.
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", dataDir);
            RestartDataStore();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("RALBEVEX_DATA", null);
            if (Directory.Exists(dataDir))
            {
                Directory.Delete(dataDir, true);
            }
        }

        // A new start of the app: AY_Data's static state is made again and read from the files.
        private static void RestartDataStore()
        {
            // The runtime runs a static constructor once per type. A dynamic method attached to
            // AY_Data's module, with visibility checks skipped, can call the private initializer
            // directly and run it a second time.
            DynamicMethod rerun = new DynamicMethod("RestartAY_Data", null, Type.EmptyTypes, typeof(AY_Data).Module, true);
            ILGenerator il = rerun.GetILGenerator();
            il.Emit(OpCodes.Call, typeof(AY_Data).TypeInitializer);
            il.Emit(OpCodes.Ret);
            rerun.Invoke(null, null);
        }

        [Fact]
        public void SavedValuesAndValuesChangedBeforeAPauseSurviveARestart()
        {
            AY_Data.SetInt("apprecorder", "SIGN_DAYS", 4, true);
            AY_Data.SetString("apprecorder", "LastSignDate", "2024-01-02");
            // The pause is the save point: what was set before it survives the restart, and what
            // is set after it does not.
            PlayerLoop.ApplicationPause(true);
            AY_Data.SetBool("eventrecorder", "HaveBuyGiftPack", true);

            RestartDataStore();

            Assert.Equal(4, AY_Data.GetInt("apprecorder", "SIGN_DAYS"));
            Assert.Equal("2024-01-02", AY_Data.GetString("apprecorder", "LastSignDate"));
            // HaveBuyGiftPack was set only after the pause, so after the restart the getter
            // returns the false passed as its default.
            Assert.False(AY_Data.GetBool("eventrecorder", "HaveBuyGiftPack", false));
        }

        [Fact]
        public void GettersFallBackToTheirDefaults()
        {
            AY_Data.SetString("apprecorder", "RateAPopTime", "soon");
            AY_Data.SetInt("sys", "sandbox", 1);
            AY_Data.SetString("changeable", "slot_item", "booster_wand");

            // The stored value "soon" is not an integer, so the given default 7 is returned
            // instead.
            Assert.Equal(7, AY_Data.GetInt("apprecorder", "RateAPopTime", 7));
            Assert.Equal(2.5f, AY_Data.GetFloat("apprecorder", "missing", 2.5f));
            // The int 1 stored under sandbox reads back as true.
            Assert.True(AY_Data.GetBool("sys", "sandbox", false));
            Assert.Equal("x", AY_Data.GetHierarchyString("en", "x", new[] { "HomeScreen", "Title" }));
            // The whole "changeable" section comes back as a JSON object holding its one key.
            Assert.Equal("{\"slot_item\":\"booster_wand\"}", AY_Data.GetJsonNode("changeable").ToString());
        }

        [Fact]
        public void SignatureCheckAcceptsOnlyA2048BitKeysOwnSignature()
        {
            byte[] data = Encoding.UTF8.GetBytes("{\"productId\":\"noads\"}");
            using (RSA key = RSA.Create(2048))
            using (RSA small = RSA.Create(1024))
            {
                // This is a SHA-1 PKCS#1 v1.5 signature from the 2048-bit key. spki is the DER
                // SubjectPublicKeyInfo of that same key.
                byte[] good = key.SignData(data, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                byte[] spki = key.ExportSubjectPublicKeyInfo();
                byte[] smallSign = small.SignData(data, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);

                Assert.True(AY_CryptUtil.VerifySignature_2048_Bit_PKCS1_v1_5(data, good, spki));
                // The same signature over other bytes, a valid signature from a 1024-bit key, and
                // key bytes that are not a key must all return false.
                Assert.False(AY_CryptUtil.VerifySignature_2048_Bit_PKCS1_v1_5(Encoding.UTF8.GetBytes("{}"), good, spki));
                Assert.False(AY_CryptUtil.VerifySignature_2048_Bit_PKCS1_v1_5(data, smallSign, small.ExportSubjectPublicKeyInfo()));
                Assert.False(AY_CryptUtil.VerifySignature_2048_Bit_PKCS1_v1_5(data, good, new byte[] { 1, 2, 3 }));
            }
        }
    }
}
