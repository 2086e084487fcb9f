/*
 * Result shape with an int status and a message string.
 */
using System;

namespace FirstcareImporter
{
    class StartImportResponse
    {
        public int status { get; set; }
        public String message { get; set; }
    }
}
