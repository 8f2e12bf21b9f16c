// Does the COM host's part: the calls that the Delphi client makes on KNmEmrecBD.KNmEmrec.
// Usage: dotnet run --project example -- host port user password
using System;
using System.Linq;
using KNmEmrecBD;

KNmEmrec kactus = new KNmEmrec();
kactus.Set_Appserver(args[0], args[1]);
// A return value of 1 means the login was refused or failed, and the message arrives in error.
if (kactus.ProgramLogin(new object[] { args[2], args[3] }, out object user, out string error) == 1)
{
    Console.WriteLine("ProgramLogin: " + error);
    return;
}
Console.WriteLine("ProgramLogin: " + Show(user));
// The company code is kept for the session; the server in this repository records it with
// GenerarRMT and ActualizarSalidas.
kactus.AsignaEmpresa(new object[] { "01" });
Console.WriteLine("AsignaEmpresa: 01");
Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
Sql("create table if not exists EMPLEADOS (CODIGO integer primary key, NOMBRE)");
// "insert or replace" lets the example run again on the same database without primary-key failures
// on IDs 1 and 2.
Sql("insert or replace into EMPLEADOS values (?, ?), (?, ?)", 1, "Ana", 2, "Luis");
// PROGRAMAS is not created here: the server in this repository creates it at startup. NM001 is the
// code that BuscarPathProgramaArreglo looks up below.
Sql("insert into PROGRAMAS values (?, ?)", "NM001", "/kactus/nomina.exe");
object owner = null;
Console.WriteLine("AS_GetProviderNames: " + Show(kactus.AS_GetProviderNames()));
Console.WriteLine("AS_GetParams: " + Show(kactus.AS_GetParams("EMPLEADOS", ref owner)));
// With an empty command text the server reads the whole table, and Count -1 means no row limit.
object parameters = DBNull.Value;
object records = kactus.AS_GetRecords("EMPLEADOS", -1, out int count, 0, "", ref parameters, ref owner);
Console.WriteLine("AS_GetRecords: " + count + " " + Show(records));
Console.WriteLine("AS_RowRequest: " + Show(kactus.AS_RowRequest("EMPLEADOS", 1, 0, ref owner)));
Console.WriteLine("AS_DataRequest: " + Show(kactus.AS_DataRequest("EMPLEADOS", new object[] { "select NOMBRE from EMPLEADOS where CODIGO = ?", 2 })));
parameters = new object[] { "Ana María", 1 };
kactus.AS_Execute("EMPLEADOS", "update EMPLEADOS set NOMBRE = ? where CODIGO = ?", ref parameters, ref owner);
Console.WriteLine("AS_Execute: " + Show(owner));
// Each delta row must give one value per table column. ID 1 already exists, so it comes back as an
// error.
object errors = kactus.AS_ApplyUpdates("EMPLEADOS", new object[] { new object[] { 3, "Eva" }, new object[] { 1, "Ana" } }, -1, out int errorCount, ref owner);
Console.WriteLine("AS_ApplyUpdates: " + errorCount + " " + Show(errors));
Console.WriteLine("Generic: " + kactus.Generic(new object[] { "select * from EMPLEADOS" }, out object rows) + " " + Show(rows));
Console.WriteLine("GenerarRMT: " + kactus.GenerarRMT(new object[] { "NM001", "enero" }));
// NM999 has no PROGRAMAS row, so its entry comes back empty.
kactus.BuscarPathProgramaArreglo(new object[] { "NM001", "NM999" }, "-auto", "A", args[2], out rows);
Console.WriteLine("BuscarPathProgramaArreglo: " + Show(rows));
kactus.ActualizarSalidas("NM001");
Console.WriteLine("ActualizarSalidas: NM001");
kactus.Dispose();

void Sql(string sql, params object[] values)
{
    // Packs the statement and its positional values into one array, statement first, because
    // EjecutarSQL takes them as a single pDataIN.
    int result = kactus.EjecutarSQL(new object[] { sql }.Concat(values).ToArray(), out object rows, out string error);
    Console.WriteLine("EjecutarSQL: " + result + " " + Show(rows) + " " + error);
}

// Formats a result recursively: nested object[] rows print as bracketed lists, DBNull prints as
// "DBNull", and a null value prints as "null".
static string Show(object value)
{
    return value is object[] array ? "[" + string.Join(", ", array.Select(Show)) + "]" : value is DBNull ? "DBNull" : Convert.ToString(value) ?? "null";
}
