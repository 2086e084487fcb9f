/*
 * Two settable strings, an office ID and a password, used as parameters.
 */
using System;

namespace FirstcareImporter
{
    class LoginRequestParams
    {
        public String care_office_id { get; set; }
        public String password { get; set; }
    }
}
