/*
 * Holds a string array of settings and saves or loads it as XML through XmlSerializer, UTF-8
 * without a byte-order mark. Reading deserializes a new XmlSettings into the caller's ref argument
 * rather than filling the current instance. Errors are printed to Console and show up only as the
 * false return value or as an unwritten file.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace Apl.Settings
{
    public class XmlSettings
    {
        /// <summary>
        /// Starts as 30 null strings; the const can be declared after it because constants need no
        /// initialization order.
        /// </summary>
        private string[] _value = new string[SettingsNum]; 
        private const int SettingsNum = 30;

        // Public Property
        public string[] Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        //! @brief 設定情報設定ファイル読込
        /*!
        @param[in]     pathFileName              設定情報ファイルパス＋ファイル名
        @param[in/out] settings                  読込んだ設定情報
        @retval        true                      設定ファイル存在
        @retval        false                     設定ファイルなし
        */
        public bool ReadXmlSettingFile(string pathFileName, ref XmlSettings settings)
        {
            // Becomes true only if the file exists and deserializes; after an exception the
            // caller's settings keeps whatever it held before.
            bool ret = false;

            try
            {
                //! ファイルが存在しているときに処理を行う
                if (System.IO.File.Exists(pathFileName) == true)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(XmlSettings));
                    StreamReader sr = new StreamReader(pathFileName,
                        new System.Text.UTF8Encoding(false));
                    // Replaces the caller's object; this instance's own Value is not touched.
                    settings = (XmlSettings)serializer.Deserialize(sr);
                    sr.Close();

                    ret = true;
                }

                return ret;
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);

                return ret;
            }
        }

        //! @brief XML設定ファイルへの書込
        /*!
        @param[in]     pathFileName              設定情報ファイルパス＋ファイル名
        @param[in]     settings                  書込む設定情報
        */
        public void WriteSettingFile(string pathFileName, XmlSettings settings)
        {
            try
            {
                // Create XML Serialize Method
                XmlSerializer serializer = new XmlSerializer(typeof(XmlSettings));

                // File Open
                StreamWriter sw = new StreamWriter(pathFileName, false,
                      new System.Text.UTF8Encoding(false));

                // Information Write
                serializer.Serialize(sw, settings);

                // File Close
                sw.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}
