/*
 * Converts a type name string into a DataType value, ignoring case. LineItemFormat uses it to
 * store its DataType text and to compare types.
 */
using System;

namespace Quatavio.Service.Client.BModel
{
    public static class DataTypeExtensions
    {
        public static DataType ToDataType(this string name)
        {
            // Upper-casing first lets "number", "Number" and "NUMBER" reach the same case. A null
            // name throws NullReferenceException here, before the switch.
            name = name.ToUpper();
            switch (name)
            {
                // Several names are aliases: VOID and NONE both give NONE, and DIMENSION, ENTITY
                // and LIST all give ENTITY.
                case "VOID":
                case "NONE":
                    return DataType.NONE;
                case "NUMBER":
                    return DataType.NUMBER;
                case "DIMENSION":
                case "ENTITY":
                case "LIST":
                    return DataType.ENTITY;
                case "DATE":
                    return DataType.DATE;
                case "TEXT":
                    return DataType.TEXT;
                case "BOOLEAN":
                    return DataType.BOOLEAN;
                case "FORMAT":
                    return DataType.FORMAT;
                case "SUMMARY":
                    return DataType.SUMMARY;
                case "MULTISELECT_HIERARCHY":
                    return DataType.MULTISELECT_HIERARCHY;
                case "MULTISELECT_USER":
                    return DataType.MULTISELECT_USER;
                case "MULTISELECT_ENTITY":
                    return DataType.MULTISELECT_ENTITY;
                case "MULTISELECT_MODULE":
                    return DataType.MULTISELECT_MODULE;
                case "DATETIME":
                    return DataType.DATETIME;
                // An unrecognised name, such as "CURRENCY", falls back to NONE rather than
                // throwing.
                default:
                    return DataType.NONE;
            }
        }
    }
}
