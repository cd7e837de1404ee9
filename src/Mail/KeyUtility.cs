/*
 * Encrypts and decrypts strings with DES so they can be stored in XML, deriving both key and IV
 * from a password string. EncryptString turns UTF-8 text into Base64 ciphertext and DecryptString
 * reverses it. Both run the password bytes through ArraySizing in the same way, or the round trip
 * fails. An ArgumentException raised inside either path is rethrown as CryptographicException,
 * which WriteEncodeTextToXml catches so it can write the plain value instead.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Mivolix.Mail
{
    static class KeyUtility
    {
        public static string EncryptString(string plain, string password)
        {
            //バイト型配列に変換
            byte[] data = Encoding.UTF8.GetBytes(plain);

            //DES暗号化サービスプロバイダをインスタンス化
            using(DESCryptoServiceProvider DES = new DESCryptoServiceProvider())
            {
                //バイトに変換
                byte[] keyText = Encoding.UTF8.GetBytes(password);

                //暗号化キー作成（0埋め）
                DES.Key = ArraySizing(keyText, DES.Key.Length);
                // The IV comes from the same password bytes by the same routine; DES uses an
                // 8-byte key and an 8-byte block, so Key and IV get identical bytes here.
                DES.IV = ArraySizing(keyText, DES.IV.Length);
                try
                {
                    //暗号化
                    return EncryptToBase64(data, DES);
                }
                catch (ArgumentException)
                {
                    //不正な暗号化を検出した場合
                    throw new CryptographicException();
                }
            }
        }

        /// <summary>
        /// 暗号化
        /// </summary>
        /// <param name="data">暗号化するバイト型配列</param>
        /// <param name="DES">暗号化サービスプロバイダ</param>
        /// <returns>暗号化したデータのBASE64文字列</returns>
        private static string EncryptToBase64(byte[] data, DESCryptoServiceProvider DES)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (ICryptoTransform enc = DES.CreateEncryptor())
                {

                    //暗号化データの書き込みとストリームの閉鎖
                    using (CryptoStream cs = new CryptoStream(ms, enc, CryptoStreamMode.Write))
                    {
                        cs.Write(data, 0, data.Length);
                        // FlushFinalBlock writes the padded last block; with the default PKCS7
                        // padding, 5 input bytes give 8 ciphertext bytes (12 Base64 characters),
                        // and 8 input bytes give 16.
                        cs.FlushFinalBlock();
                    }

                    // Called after the CryptoStream has closed ms; MemoryStream.ToArray still
                    // returns the contents of a closed stream.
                    byte[] byteArray = ms.ToArray();

                    //BASE64エンコード
                    return Convert.ToBase64String(byteArray);
                }
            }
        }

        /// <summary>
        /// 暗号文字列を複合化する
        /// </summary>
        /// <param name="message">暗号文字列</param>
        /// <param name="key">キー</param>
        /// <returns>平文字列</returns>
        public static string DecryptString(string message, string key)
        {
            //暗号化サービスプロバイダをインスタンス化
            using (DESCryptoServiceProvider DES = new DESCryptoServiceProvider())
            {
                // Invalid Base64 makes FromBase64String throw FormatException, which is not an
                // ArgumentException, so it passes to the caller unchanged.
                try
                {
                    //キーをバイトに変換
                    byte[] keyText = Encoding.UTF8.GetBytes(key);

                    //暗号化キー作成（0埋め）
                    DES.Key = ArraySizing(keyText, DES.Key.Length);
                    // Must match EncryptString's derivation exactly for the same password, or
                    // decryption fails.
                    DES.IV = ArraySizing(keyText, DES.IV.Length);

                    //バイナリ配列に変換
                    byte[] data = Convert.FromBase64String(message);

                    //バイナリデータをメモリストリームに格納
                    using (System.IO.MemoryStream msDecrypt = new System.IO.MemoryStream(data))
                    {
                        return DecryptToString(DES , msDecrypt);
                    }
                }
                catch (ArgumentException)
                {
                    //不正な暗号化を検出した場合
                    throw new CryptographicException();
                }
            }
        }

        /// <summary>
        /// 暗号を複合化する
        /// </summary>
        /// <param name="DES">暗号化サービスプロバイダ</param>
        /// <param name="msDecrypt">バイナリデータを保持するメモリストリーム</param>
        /// <returns>復号したデータが格納されたstring</returns>
        private static string DecryptToString(DESCryptoServiceProvider DES , MemoryStream msDecrypt)
        {
            //復号化オブジェクトの取得
            using (ICryptoTransform dec = DES.CreateDecryptor())
            {
                //バイナリデータの復号化を行うストリームの生成
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, dec, CryptoStreamMode.Read))
                {
                    //文字変換
                    using (StreamReader sr = new StreamReader(csDecrypt, Encoding.UTF8))
                    {
                        // ReadToEnd drives the CryptoStream to its end and decodes the plaintext
                        // bytes as UTF-8, the same encoding EncryptString used.
                        return sr.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        ///初期化ベクトル・鍵を規定長の長さにする
        /// </summary>
        /// <param name="key">初期化ベクトル・鍵</param>
        /// <param name="length">暗号化アルゴリズム規定値</param>
        /// <returns>規定長の初期化ベクトル・鍵</returns>
        private static byte[] ArraySizing(byte[] key, int length)
        {
            byte[] ret = new byte[length];

            //不足時は0埋
            //超過時は左端基準の排他的論理和
            if (key.Length <= length)
            {
                for (int i = 0; i < key.Length; ++i)
                {
                    ret[i] = key[i];
                }
            }
            else
            {
                // Long keys wrap around and XOR into the result: for 10 bytes into 8, bytes 0 to 7
                // fill positions 0 to 7, then byte 8 is XORed into position 0 and byte 9 into
                // position 1.
                int count = 0;
                for (int i = 0; i < key.Length; ++i)
                {
                    ret[count++] ^= key[i];
                    if (count >= ret.Length)
                    {
                        count = 0;
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// value must not be null, since its Length is read. An empty string is written unchanged;
        /// any other value is encrypted, and if that throws CryptographicException the plain value
        /// is written instead.
        /// </summary>
        public static void WriteEncodeTextToXml(System.Xml.XmlWriter writer, String Elementname,String value , string keyString)
        {
            //暗号化失敗時はそのままの文字列を書き出す為空文字列以外は全部暗号化を試す
            if (value.Length != 0)
            {
                try
                {
                    string encryptedString = EncryptString(value, keyString);
                    writer.WriteElementString(Elementname, encryptedString);
                }
                catch (CryptographicException)
                {
                    //想定しえない文字列の暗号化を試みた場合はそのまま文字列を格納する
                    writer.WriteElementString(Elementname, value);
                }
            }
            else
                writer.WriteElementString(Elementname, value);
        }

    }
}
