<?xml version="1.0" encoding="utf-8"?>
<!--
  Turns .NET XML documentation comments, wrapped by CommentBlock in one "xml" element, into the
  DocBook 5 that CommentBlock.FromXmlComments reads: a section with the role "comments" holding
  one section per summary, remarks, example and returns, and container sections (params, enums,
  columns, exceptions) holding one titled section per param, enum, column and exception.
  The sections are found by local name, so comments that a schema's default namespace puts in
  that namespace are read too. The HTML that documentation tools accept inside comments is read
  as well.
  White space is read as HTML reads it, except in code.
-->
<xsl:stylesheet version="1.0"
  xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
  xmlns:d="http://docbook.org/ns/docbook"
  xmlns:xlink="http://www.w3.org/1999/xlink"
  exclude-result-prefixes="xlink">

  <xsl:output method="xml" omit-xml-declaration="yes"/>

  <!-- Elements around which white space is not a space between words. -->
  <xsl:variable name="blocks" select="' para p code pre list listheader item term description table tr td th thead tbody tfoot ul ol li dl dt dd h1 h2 h3 h4 h5 h6 div br img '"/>

  <xsl:template match="/">
    <d:section role="comments">
      <xsl:for-each select="//*[local-name() = 'summary' or local-name() = 'remarks' or local-name() = 'example' or local-name() = 'returns']">
        <d:section role="{local-name()}">
          <xsl:apply-templates/>
        </d:section>
      </xsl:for-each>
      <xsl:call-template name="group">
        <xsl:with-param name="items" select="//*[local-name() = 'param']"/>
        <xsl:with-param name="role" select="'param'"/>
      </xsl:call-template>
      <xsl:call-template name="group">
        <xsl:with-param name="items" select="//*[local-name() = 'enum']"/>
        <xsl:with-param name="role" select="'enum'"/>
      </xsl:call-template>
      <xsl:call-template name="group">
        <xsl:with-param name="items" select="//*[local-name() = 'column']"/>
        <xsl:with-param name="role" select="'column'"/>
      </xsl:call-template>
      <xsl:call-template name="group">
        <xsl:with-param name="items" select="//*[local-name() = 'exception']"/>
        <xsl:with-param name="role" select="'exception'"/>
      </xsl:call-template>
    </d:section>
  </xsl:template>

  <!-- A container section holding one section per item, titled with its name or cref. -->
  <xsl:template name="group">
    <xsl:param name="items"/>
    <xsl:param name="role"/>
    <xsl:if test="$items">
      <d:section role="{$role}s">
        <xsl:for-each select="$items">
          <d:section role="{$role}">
            <d:title>
              <xsl:value-of select="@name"/>
              <xsl:call-template name="cref"/>
            </d:title>
            <xsl:apply-templates/>
          </d:section>
        </xsl:for-each>
      </d:section>
    </xsl:if>
  </xsl:template>

  <!-- A cref without its "T:", "M:" (and so on) prefix. -->
  <xsl:template name="cref">
    <xsl:choose>
      <xsl:when test="substring(@cref, 2, 1) = ':'">
        <xsl:value-of select="substring(@cref, 3)"/>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="@cref"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!--
    Text: runs of white space become one space, and white space next to a block element or at
    the start or end of an element is dropped.
  -->
  <xsl:template match="text()">
    <xsl:variable name="before" select="preceding-sibling::node()[1][not(contains($blocks, concat(' ', local-name(), ' ')))]"/>
    <xsl:variable name="after" select="following-sibling::node()[1][not(contains($blocks, concat(' ', local-name(), ' ')))]"/>
    <xsl:variable name="text" select="normalize-space(.)"/>
    <xsl:choose>
      <xsl:when test="$text = ''">
        <xsl:if test="$before and $after">
          <xsl:text> </xsl:text>
        </xsl:if>
      </xsl:when>
      <xsl:otherwise>
        <xsl:if test="$before and normalize-space(substring(., 1, 1)) = ''">
          <xsl:text> </xsl:text>
        </xsl:if>
        <xsl:value-of select="$text"/>
        <xsl:if test="$after and normalize-space(substring(., string-length(.))) = ''">
          <xsl:text> </xsl:text>
        </xsl:if>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="para | p">
    <d:para><xsl:apply-templates/></d:para>
  </xsl:template>

  <xsl:template match="b | strong">
    <d:emphasis role="strong"><xsl:apply-templates/></d:emphasis>
  </xsl:template>

  <xsl:template match="i | em">
    <d:emphasis><xsl:apply-templates/></d:emphasis>
  </xsl:template>

  <xsl:template match="paramref | typeparamref">
    <d:emphasis><xsl:value-of select="@name"/></d:emphasis>
  </xsl:template>

  <xsl:template match="c | tt">
    <d:code><xsl:value-of select="."/></d:code>
  </xsl:template>

  <xsl:template match="see[@langword]">
    <d:code><xsl:value-of select="@langword"/></d:code>
  </xsl:template>

  <!-- A listing keeps its white space, less the line break right after the start tag. -->
  <xsl:template match="code | pre">
    <d:programlisting>
      <xsl:choose>
        <xsl:when test="starts-with(., '&#10;')">
          <xsl:value-of select="substring(., 2)"/>
        </xsl:when>
        <xsl:otherwise>
          <xsl:value-of select="."/>
        </xsl:otherwise>
      </xsl:choose>
    </d:programlisting>
  </xsl:template>

  <xsl:template match="sub">
    <d:subscript><xsl:apply-templates/></d:subscript>
  </xsl:template>

  <xsl:template match="sup">
    <d:superscript><xsl:apply-templates/></d:superscript>
  </xsl:template>

  <xsl:template match="br">
    <xsl:processing-instruction name="lb"/>
  </xsl:template>

  <xsl:template match="see[@cref] | seealso[@cref]">
    <d:link>
      <xsl:attribute name="linkend"><xsl:call-template name="cref"/></xsl:attribute>
      <xsl:apply-templates/>
      <xsl:if test="not(node())"><xsl:call-template name="cref"/></xsl:if>
    </d:link>
  </xsl:template>

  <xsl:template match="see[@href] | seealso[@href] | a[@href]">
    <xsl:choose>
      <xsl:when test="starts-with(@href, '#')">
        <d:link linkend="{substring(@href, 2)}"><xsl:apply-templates/></d:link>
      </xsl:when>
      <xsl:otherwise>
        <d:link xlink:href="{@href}">
          <xsl:apply-templates/>
          <xsl:if test="not(node())"><xsl:value-of select="@href"/></xsl:if>
        </d:link>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="img">
    <d:mediaobject>
      <d:imageobject>
        <d:imagedata fileref="{@src}"/>
      </d:imageobject>
    </d:mediaobject>
  </xsl:template>

  <xsl:template match="h1 | h2 | h3 | h4 | h5 | h6">
    <d:bridgehead renderas="sect{substring(translate(local-name(), '6', '5'), 2)}"><xsl:apply-templates/></d:bridgehead>
  </xsl:template>

  <xsl:template match="list[@type = 'number'] | ol">
    <d:orderedlist><xsl:apply-templates select="item | li" mode="item"/></d:orderedlist>
  </xsl:template>

  <xsl:template match="list[@type = 'table']">
    <d:variablelist>
      <xsl:for-each select="listheader | item">
        <d:varlistentry>
          <d:term><xsl:apply-templates select="term/node()"/></d:term>
          <d:listitem><xsl:call-template name="item"/></d:listitem>
        </d:varlistentry>
      </xsl:for-each>
    </d:variablelist>
  </xsl:template>

  <xsl:template match="list | ul">
    <d:itemizedlist><xsl:apply-templates select="item | li" mode="item"/></d:itemizedlist>
  </xsl:template>

  <xsl:template match="item | li" mode="item">
    <d:listitem><xsl:call-template name="item"/></d:listitem>
  </xsl:template>

  <!-- The content of a list item is its description, or the item itself when it has none. -->
  <xsl:template name="item">
    <xsl:if test="term and not(parent::list[@type = 'table'])">
      <xsl:apply-templates select="term/node()"/>
      <xsl:if test="description"> - </xsl:if>
    </xsl:if>
    <xsl:apply-templates select="description/node() | self::li/node() | self::item[not(term or description)]/node()"/>
  </xsl:template>

  <xsl:template match="table">
    <d:informaltable><xsl:apply-templates select="col | colgroup/col | thead | tbody | tfoot | tr" mode="table"/></d:informaltable>
  </xsl:template>

  <xsl:template match="col" mode="table">
    <d:col>
      <xsl:copy-of select="@width"/>
    </d:col>
  </xsl:template>

  <xsl:template match="thead | tbody | tfoot | tr" mode="table">
    <xsl:element name="d:{local-name()}">
      <xsl:apply-templates select="tr | td | th" mode="table"/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="td | th" mode="table">
    <xsl:element name="d:{local-name()}">
      <xsl:copy-of select="@colspan | @rowspan"/>
      <xsl:apply-templates/>
    </xsl:element>
  </xsl:template>

</xsl:stylesheet>
