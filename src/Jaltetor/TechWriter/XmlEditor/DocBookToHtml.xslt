<?xml version="1.0" encoding="utf-8"?>
<!--
  DocBook to the editor's HTML. A DocBook document becomes an HTML page whose body holds the
  document; the children of any other root (the clipboard's "fragment" carrier) become HTML to
  paste. HtmlToDocBook.xslt turns the page back into the same DocBook.

  - Elements bound for editing (a:role ".../bind/edit") get contenteditable="true" and the class
    "bind-editable-" + a:type; the editor marks them "bind-editable-annotated" when edited, or sets
    a-type="reset".
  - Every attribute is carried: xlink a:x as a-x, xml:x as xml-x, others x as d-x. Attributes the
    HTML shows (alignment, widths, list numbering, link targets, image files) become HTML instead.
  - Elements without an HTML counterpart become div (block) or span (inline) with db="name".
  - Fields (twfield) become the non-editable spans InsertField makes; line breaks (lb) become br.
-->
<xsl:stylesheet version="1.0"
  xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
  xmlns:d="http://docbook.org/ns/docbook"
  xmlns:a="http://www.w3.org/1999/xlink"
  exclude-result-prefixes="d a">

  <xsl:output method="html" indent="no" encoding="utf-8"/>

  <xsl:param name="imageFolder" select="''"/>
  <xsl:param name="documentTitle" select="''"/>

  <xsl:variable name="folder">
    <xsl:value-of select="$imageFolder"/>
    <xsl:if test="$imageFolder != '' and substring($imageFolder, string-length($imageFolder)) != '/'">/</xsl:if>
  </xsl:variable>

  <xsl:variable name="inline" select="' abbrev acronym alt anchor application citetitle classname code command computeroutput constant email emphasis errortext filename firstterm foreignphrase function glossterm guibutton guilabel guimenu imagedata imageobject inlinemediaobject keycap link literal markup methodname option parameter phrase productname property quote replaceable subscript superscript systemitem tag textobject trademark type uri userinput varname wordasword xref '"/>

  <xsl:template match="/">
    <xsl:choose>
      <xsl:when test="d:*">
        <html>
          <head>
            <title><xsl:value-of select="$documentTitle"/></title>
          </head>
          <body>
            <xsl:apply-templates select="*"/>
          </body>
        </html>
      </xsl:when>
      <xsl:otherwise>
        <xsl:apply-templates select="*/node()[not(self::text()) or normalize-space()]"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Attributes, kept as they are under HTML names. -->
  <xsl:template match="@*" mode="carry">
    <xsl:choose>
      <xsl:when test="namespace-uri() = ''">
        <xsl:attribute name="{concat('d-', local-name())}"><xsl:value-of select="."/></xsl:attribute>
      </xsl:when>
      <xsl:when test="namespace-uri() = 'http://www.w3.org/1999/xlink'">
        <xsl:attribute name="{concat('a-', local-name())}"><xsl:value-of select="."/></xsl:attribute>
      </xsl:when>
      <xsl:when test="namespace-uri() = 'http://www.w3.org/XML/1998/namespace'">
        <xsl:attribute name="{concat('xml-', local-name())}"><xsl:value-of select="."/></xsl:attribute>
      </xsl:when>
    </xsl:choose>
  </xsl:template>

  <!-- The carried attributes and, for an element bound for editing, the editable region. -->
  <xsl:template name="attributes">
    <xsl:param name="except" select="''"/>
    <xsl:apply-templates select="@*[not(contains($except, concat(' ', name(), ' ')))]" mode="carry"/>
    <xsl:if test="@a:role = 'http://jaltetor.com/bind/edit'">
      <xsl:attribute name="contenteditable">true</xsl:attribute>
      <xsl:attribute name="class">
        <xsl:text>bind-editable-</xsl:text>
        <xsl:value-of select="@a:type"/>
        <xsl:if test="not(@a:type)">default</xsl:if>
      </xsl:attribute>
    </xsl:if>
  </xsl:template>

  <xsl:template match="d:para">
    <p>
      <xsl:choose>
        <xsl:when test="@role = 'center' or @role = 'right'">
          <xsl:call-template name="attributes">
            <xsl:with-param name="except" select="' role '"/>
          </xsl:call-template>
          <xsl:attribute name="style">text-align: <xsl:value-of select="@role"/></xsl:attribute>
        </xsl:when>
        <xsl:otherwise>
          <xsl:call-template name="attributes"/>
        </xsl:otherwise>
      </xsl:choose>
      <xsl:apply-templates/>
    </p>
  </xsl:template>

  <xsl:template match="d:bridgehead[@renderas = 'sect1' or @renderas = 'sect2' or @renderas = 'sect3' or @renderas = 'sect4' or @renderas = 'sect5']">
    <xsl:element name="{concat('h', substring(@renderas, 5))}">
      <xsl:call-template name="attributes">
        <xsl:with-param name="except" select="' renderas '"/>
      </xsl:call-template>
      <xsl:apply-templates/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="d:bridgehead[@renderas = 'other' and @otherrenderas = 'title']">
    <div class="othertitle">
      <xsl:call-template name="attributes">
        <xsl:with-param name="except" select="' renderas otherrenderas '"/>
      </xsl:call-template>
      <xsl:apply-templates/>
    </div>
  </xsl:template>

  <xsl:template match="d:programlisting">
    <pre>
      <xsl:call-template name="attributes"/>
      <xsl:apply-templates/>
    </pre>
  </xsl:template>

  <xsl:template match="d:title | d:subtitle">
    <h2 db="{local-name()}">
      <xsl:call-template name="attributes"/>
      <xsl:apply-templates/>
    </h2>
  </xsl:template>

  <xsl:template match="d:emphasis[@role = 'strong']">
    <b>
      <xsl:call-template name="attributes">
        <xsl:with-param name="except" select="' role '"/>
      </xsl:call-template>
      <xsl:apply-templates/>
    </b>
  </xsl:template>

  <xsl:template match="d:emphasis[not(@role)]">
    <i>
      <xsl:call-template name="attributes"/>
      <xsl:apply-templates/>
    </i>
  </xsl:template>

  <xsl:template match="d:subscript">
    <sub>
      <xsl:call-template name="attributes"/>
      <xsl:apply-templates/>
    </sub>
  </xsl:template>

  <xsl:template match="d:superscript">
    <sup>
      <xsl:call-template name="attributes"/>
      <xsl:apply-templates/>
    </sup>
  </xsl:template>

  <xsl:template match="d:link">
    <a>
      <xsl:call-template name="attributes">
        <xsl:with-param name="except" select="' linkend '"/>
      </xsl:call-template>
      <xsl:attribute name="href">
        <xsl:choose>
          <xsl:when test="@linkend">#<xsl:value-of select="@linkend"/></xsl:when>
          <xsl:otherwise><xsl:value-of select="@a:href"/></xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
      <xsl:apply-templates/>
    </a>
  </xsl:template>

  <xsl:template match="d:itemizedlist">
    <ul>
      <xsl:call-template name="attributes"/>
      <xsl:apply-templates/>
    </ul>
  </xsl:template>

  <xsl:template match="d:orderedlist">
    <ol>
      <xsl:call-template name="attributes">
        <xsl:with-param name="except" select="' numeration '"/>
      </xsl:call-template>
      <xsl:if test="@numeration">
        <xsl:attribute name="type">
          <xsl:choose>
            <xsl:when test="@numeration = 'upperroman'">I</xsl:when>
            <xsl:when test="@numeration = 'lowerroman'">i</xsl:when>
            <xsl:when test="@numeration = 'upperalpha'">A</xsl:when>
            <xsl:when test="@numeration = 'loweralpha'">a</xsl:when>
            <xsl:otherwise>1</xsl:otherwise>
          </xsl:choose>
        </xsl:attribute>
      </xsl:if>
      <xsl:apply-templates/>
    </ol>
  </xsl:template>

  <xsl:template match="d:listitem">
    <li>
      <xsl:call-template name="attributes"/>
      <xsl:apply-templates/>
    </li>
  </xsl:template>

  <!-- Tables: the columns go into one colgroup. -->
  <xsl:template match="d:informaltable">
    <table>
      <xsl:call-template name="attributes"/>
      <xsl:if test="d:col">
        <colgroup>
          <xsl:apply-templates select="d:col"/>
        </colgroup>
      </xsl:if>
      <xsl:apply-templates select="node()[not(self::d:col)]"/>
    </table>
  </xsl:template>

  <xsl:template match="d:col">
    <col>
      <xsl:call-template name="attributes">
        <xsl:with-param name="except" select="' width '"/>
      </xsl:call-template>
      <xsl:if test="@width">
        <xsl:attribute name="width"><xsl:value-of select="@width"/></xsl:attribute>
      </xsl:if>
    </col>
  </xsl:template>

  <xsl:template match="d:thead | d:tbody | d:tfoot | d:tr | d:th | d:td">
    <xsl:element name="{local-name()}">
      <xsl:call-template name="attributes"/>
      <xsl:apply-templates/>
    </xsl:element>
  </xsl:template>

  <!-- Images: each image object is an img (alt from the media object's alt) inside the media
       object, which keeps anything else it holds. -->
  <xsl:template match="d:mediaobject">
    <span db="mediaobject">
      <xsl:call-template name="attributes"/>
      <xsl:apply-templates select="node()[not(self::d:alt)]"/>
    </span>
  </xsl:template>

  <xsl:template match="d:mediaobject/d:imageobject[d:imagedata]">
    <xsl:variable name="data" select="d:imagedata"/>
    <img src="{concat($folder, $data/@fileref)}">
      <xsl:for-each select="@*">
        <xsl:attribute name="{concat('io-', name())}"><xsl:value-of select="."/></xsl:attribute>
      </xsl:for-each>
      <xsl:for-each select="$data">
        <xsl:call-template name="attributes">
          <xsl:with-param name="except" select="' fileref contentwidth contentdepth align '"/>
        </xsl:call-template>
      </xsl:for-each>
      <xsl:if test="../d:alt">
        <xsl:attribute name="alt"><xsl:value-of select="../d:alt"/></xsl:attribute>
      </xsl:if>
      <xsl:if test="$data/@contentwidth or $data/@contentdepth or $data/@align">
        <xsl:attribute name="style">
          <xsl:if test="$data/@contentwidth">width: <xsl:value-of select="$data/@contentwidth"/>; </xsl:if>
          <xsl:if test="$data/@contentdepth">height: <xsl:value-of select="$data/@contentdepth"/>; </xsl:if>
          <xsl:if test="$data/@align">text-align: <xsl:value-of select="$data/@align"/></xsl:if>
        </xsl:attribute>
      </xsl:if>
    </img>
  </xsl:template>

  <xsl:template match="processing-instruction('twfield')">
    <xsl:variable name="name" select="substring-before(substring-after(., 'name=&quot;'), '&quot;')"/>
    <xsl:variable name="description" select="substring-before(substring-after(., 'description=&quot;'), '&quot;')"/>
    <span type="{$name}" class="field" title="{$description}" contenteditable="false">
      <xsl:choose>
        <xsl:when test="$name = 'page-number'">#</xsl:when>
        <xsl:when test="$name = 'page-count'">N</xsl:when>
        <xsl:when test="$name = 'document-title' and $documentTitle != ''"><xsl:value-of select="$documentTitle"/></xsl:when>
        <xsl:otherwise><xsl:value-of select="$description"/></xsl:otherwise>
      </xsl:choose>
    </span>
  </xsl:template>

  <xsl:template match="processing-instruction('lb')">
    <br/>
  </xsl:template>

  <!-- Everything else: span when DocBook has it inline, else div. -->
  <xsl:template match="d:*">
    <xsl:variable name="tag">
      <xsl:choose>
        <xsl:when test="contains($inline, concat(' ', local-name(), ' '))">span</xsl:when>
        <xsl:otherwise>div</xsl:otherwise>
      </xsl:choose>
    </xsl:variable>
    <xsl:element name="{$tag}">
      <xsl:attribute name="db"><xsl:value-of select="local-name()"/></xsl:attribute>
      <xsl:call-template name="attributes"/>
      <xsl:apply-templates/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="processing-instruction() | comment()"/>
</xsl:stylesheet>
