/*
 * Maps the rows of an SQL query onto new objects of type T, one per row, by copying each column
 * into the public property with the same name. T needs a public parameterless constructor for
 * Activator.CreateInstance.
 */
using Lanrivo;
using System;
using System.Collections.Generic;

namespace TelsaTo.Services.S1Data
{
    public static class S1DataFill
    {
        public static List<T> LoadS1Ds<T>(string SQLCmd, object[] param, XSupport xSupport, ref T s1obj)
        {

            var Datatalbe = xSupport.GetSQLDataSet(SQLCmd, param);

            List<T> ret = new List<T>();
            var obj = typeof(T);
            for (int i = 0; i < Datatalbe.Count; i++)
            {
                T item = (T)Activator.CreateInstance(obj);
                foreach (var prop in obj.GetProperties())
                {
                    try
                    {
                        // Any failure here, such as a missing column or a type mismatch, is
                        // swallowed, so that property keeps its default.
                        prop.SetValue(item, Datatalbe[i, prop.Name], null);
                    }
                    catch (Exception)
                    {
                            
                    }
                }
                ret.Add(item);
            }

            return ret;
        }
    }
}
