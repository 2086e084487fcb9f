/*
 * Shared constants: the argument that puts the program into unattended import mode, the scheduled
 * task's location, the default CSV folder, the registry key and value names DataRepository uses,
 * the AES strings Encrypter uses for the stored password, the service endpoints, and the key under
 * which Login hands its client to Setting.
 */
using System;

namespace FirstcareImporter
{
    public static class Const
    {
        /// <summary>
        /// Login starts an unattended import when this is the only argument, and the scheduled task
        /// is registered with it as its argument.
        /// </summary>
        public const String ARG_EXEC_IMPORT = "import";

        public const String TASK_ROOT_FOLDER = "\\";
        public const String TASK_PATH = "X2\\ZenraVel\\FirstcareImporter";
        public const String PATH_DEFAULT_CSV_DIR = "C:\\FcCsvExport\\ZenraVel";

        /// <summary>
        /// レジストリのルートキー
        /// </summary>
        public const String RKEY_ROOT = "SOFTWARE\\ZenraVel\\FirstcareImporter";

        /// <summary>
        /// レジストリで管理している読み取りフォルダのパス
        /// </summary>
        public const String RNAME_READ_FOLDER = "ReadFolder";

        /// <summary>
        /// レジストリで管理している事業所ID
        /// </summary>
        public const String RNAME_CARE_OFFICE_ID = "CareOfficeId";

        /// <summary>
        /// レジストリで暗号化済のパスワード
        /// </summary>
        public const String RNAME_PASSWORD = "Password";

        /// <summary>
        /// レジストリで管理しているインポートタスク起動時刻（時）
        /// </summary>
        public const String RNAME_TASK_HOUR = "TaskHour";

        /// <summary>
        /// レジストリで管理しているインポートタスク起動時刻（分）
        /// </summary>
        public const String RNAME_TASK_MINUTE = "TaskMinute";

        /// <summary>
        /// Encrypter uses the UTF-8 bytes of each string, and with 128-bit AES those must be
        /// exactly 16 bytes.
        /// </summary>
        public const String AES_IV = "YOUR_AES_IV_16CH";
        public const String AES_Key = "YOUR_AES_KEY_16C";

        /// <summary>
        /// Read once when the class initializes; if the environment variable is set, it overrides
        /// the root for all three URLs below.
        /// </summary>
        public static readonly String URL_ZENRAVEL_ROOT = Environment.GetEnvironmentVariable("URL_ZENRAVEL_ROOT") ?? "https://import.service-host.example";
        public static readonly String URL_LOGIN = $"{URL_ZENRAVEL_ROOT}/importer/login";
        public static readonly String URL_CREATE_FILE_UPLOAD_TOKEN = $"{URL_ZENRAVEL_ROOT}/importer/api/create_file_upload_token";
        public static readonly String URL_START_IMPORT = $"{URL_ZENRAVEL_ROOT}/importer/start_firstcare_import";

        public const String DATA_KEY_API_CLIENT = "SSClient";
    }
}
