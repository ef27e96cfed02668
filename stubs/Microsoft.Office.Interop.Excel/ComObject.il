// A stand-in for Excel's COM automation, which can't run here. Mono makes every object of a
// class derived from this imported base a COM object, so Marshal.ReleaseComObject accepts the
// stand-in's applications, workbooks, worksheets and ranges as it accepts Excel's.
.assembly extern mscorlib { .publickeytoken = (B7 7A 5C 56 19 34 E0 89) .ver 4:0:0:0 }
.assembly ComObject { .ver 1:0:0:0 }
.module ComObject.dll

.class public auto ansi import beforefieldinit Microsoft.Office.Interop.Excel.ComObject extends [mscorlib]System.Object
{
  .method family hidebysig specialname rtspecialname instance void .ctor() cil managed
  {
    ldarg.0
    call instance void [mscorlib]System.Object::.ctor()
    ret
  }
}
