/*
 * One boolean only_master_data flag used as request parameters.
 */
using System;

namespace FirstcareImporter
{
    class StartImportRequestParams
    {
        public Boolean only_master_data { get; set; }
    }
}
