<?xml version="1.0" encoding="utf-8"?>
<KChartTemplateItem Edition="1">
  <Id>5d0c4a6e-2f5b-4f0e-9a51-6b1c8f3a7e01</Id>
  <Name>默认K线</Name>
  <Owner>System</Owner>
  <Version>V1</Version>
  <Type>KChartTemplateItem</Type>
  <ItemData />
</KChartTemplateItem>
