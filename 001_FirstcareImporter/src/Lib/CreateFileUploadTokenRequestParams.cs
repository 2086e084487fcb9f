/*
 * Parameter object holding only the care_system string for a token request.
 */
using System;

namespace FirstcareImporter.Lib
{
    class CreateFileUploadTokenRequestParams
    {
        public String care_system { get; set; }
    }
}
