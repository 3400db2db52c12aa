/*
 * Lists the data types a line item format can have; ToDataType maps incoming type names onto these
 * values.
 */
namespace Quatavio.Service.Client.BModel
{
    public enum DataType
    {
        NONE,

        NUMBER,

        ENTITY,

        TEXT,

        FORMAT,

        DATE,

        BOOLEAN,

        SUMMARY,

        MULTISELECT_MODULE,

        MULTISELECT_HIERARCHY,

        MULTISELECT_USER,

        MULTISELECT_ENTITY,

        DATETIME
    }
}
