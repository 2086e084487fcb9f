/*
 * Login result; Login treats status "1" as success and otherwise shows message.
 */
using System;

namespace FirstcareImporter
{
    class LoginResponse
    {
        public String status { get; set; }

        public String token { get; set; }

        public String message { get; set; }

        public String office_name { get; set; }
    }
}
